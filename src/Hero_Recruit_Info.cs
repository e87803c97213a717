/*
 * Describes a hero offered for recruitment: a Hero_Info built without an overmap hero, plus its
 * soldier count and price. Save and the string constructor store and read these four fields by
 * position.
 */
using System;
using UnityEngine;
using Pathfinding;

public class Hero_Recruit_Info {

    
    public Hero_Info heroInfo;
    public int soldierAmount;
    public bool isEnemy;
    public int cost;
    
    public Hero_Recruit_Info(bool isEnemy, int level, int levelHealth, int levelDefense, int levelSpeed, int levelAttack, int soldierAmount, float costModifier) {
        this.isEnemy = isEnemy;

        // The base level counts four times: level 2 with all stats at 1 and modifier 1 gives (8 +
        // 4) * 1 * 20 = 240.
        cost = Mathf.RoundToInt((((level * 4) + levelHealth + levelDefense + levelSpeed + levelAttack) * costModifier) * 20);
        // Rounds to the nearest ten: 24 becomes 20 and 26 becomes 30.
        this.soldierAmount = Mathf.RoundToInt(soldierAmount/10f)*10;
        heroInfo = new Hero_Info(null, isEnemy);//recruit
        {
            // FovAttack is added first, so it counts toward the total that SetupHeroActions fills
            // up to.
            heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.FovAttack);
            heroInfo.Setup(level, levelHealth, levelDefense, levelSpeed, levelAttack);
            heroInfo.SetupHeroActions();
        }
    }

    public Hero_Recruit_Info(string save) {
        // The indices follow Save's order: hero info, soldiers, enemy flag, cost.
        string[] content = MyUtils.SplitString(save, "#HERORECRUITINFO#");
        this.heroInfo = Hero_Info.Load(content[0]);
        this.soldierAmount = int.Parse(content[1]);
        this.isEnemy = content[2] == "1";
        this.cost = int.Parse(content[3]);
    }

    public static string Save_Static(Hero_Recruit_Info single) {
        return single.Save();
    }

    public string Save() {
        string[] content = new string[] {
            heroInfo.Save(),//0
            "" + soldierAmount,
            isEnemy ? "1" : "0",
            "" + cost,
        };
        return string.Join("#HERORECRUITINFO#", content);
    }

    public static Hero_Recruit_Info Load(string save) {
        return new Hero_Recruit_Info(save);
    }
}
