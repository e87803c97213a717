/*
 * Holds a hero's stats, name, skeleton and action list, and derives combat values from a base
 * level plus four per-stat levels. Setup stores the levels, and SetupAll turns each sum into
 * health, invulnerable-angle, speed, defense, attack and respawn values through linear formulas
 * over 18. AddExperience raises the base level through the experiencePerLevel table and rolls new
 * actions with SetupHeroActions at each step. Preset factories build enemy heroes with fixed names
 * and actions. Save joins twenty fields with a separator; the string constructor reads them back
 * by position, applies save-version migrations, recomputes stats and defers the overmap hero link
 * to SaveLoad.LinkReferences.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class Hero_Info {

    /// <summary>
    /// Optional link to the overmap hero. When set, it supplies the sprite sheets and the squad
    /// size, and Save stores it as its index in Overmap.heroList.
    /// </summary>
    public Overmap_Hero overmapHero;
    /// <summary>
    /// Built lazily by GetSkeleton and null until then, in which case Save writes an empty entry
    /// for it.
    /// </summary>
    private ISkeleton skeleton;

    /// <summary>
    /// Experience toward the next level only; AddExperience subtracts each level's cost as the
    /// level rises.
    /// </summary>
    public int experience;
    /// <summary>
    /// Base level, which AddExperience raises to at most 9. It is added to each per-stat level
    /// below to form the sum that the Setup methods scale by 18.
    /// </summary>
    public int level;
    public int levelHealth;
    public int levelDefense;
    public int levelSpeed;
    public int levelAttack;

    /// <summary>
    /// Empty means no name has been chosen yet: GetName generates one on its first call, and
    /// NameEquals reports false until then.
    /// </summary>
    private string Name;
    public int health;
    public int heroHealthSize;
    public int healthAmountPerCombo;
    public float speed;

    public bool isEnemy;

    //Invulnerable Angle
    public int invulnAngle;
    public int invulnAngleRandomRange;
    public float invulnAngleRefreshTimer;

    /// <summary>
    /// Seconds, set by SetupRespawn from the base level alone.
    /// </summary>
    public float respawnTimer;
    public int squadMaxUnitAmount;
    
    //Actions
    public Damage_Info damageInfo;
    public List<Hero_ActionInfo> actionInfoList;

    /// <summary>
    /// Experience needed to leave each level, indexed by the current level. AddExperience stops at
    /// level 9, so only entries 0 to 8 are read.
    /// </summary>
    private static int[] experiencePerLevel = new int[] { 100, 170, 250, 300, 350, 400, 450, 500, 550, 600};

    public enum Preset_Hero {
        VillageCaptain,
        VillageCount,
        VillageKnight,
        OutpostCaptain,
        OutpostCount,
        OutpostKnight,
        CastleCaptain,
        CastleCount,
        CastleKnight,
    }

    /// <summary>
    /// Damage_Info starts with all six arguments at 1, then player damage is set to 10 and hero and
    /// building damage to 5.
    /// </summary>
    public Hero_Info(Overmap_Hero overmapHero, bool isEnemy) {
        this.overmapHero = overmapHero;

        this.isEnemy = isEnemy;
        Name = string.Empty;
        
        damageInfo = new Damage_Info(1, 1, 1, 1, 1, 1);
        damageInfo.player = 10;
        damageInfo.hero = 5;
        damageInfo.building = 5;
        actionInfoList = new List<Hero_ActionInfo>();
    }
        
	/// <summary>
	/// Creates the skeleton on first use from isEnemy and caches it, so later calls return the same
	/// instance.
	/// </summary>
	public ISkeleton GetSkeleton() {
        if(skeleton == null) {
            Debug.Log("Building Hero_Info.Skeleton...");
            skeleton = new GameState.Skeleton(isEnemy, true);
        }
        return skeleton;
    }

    public string GetName() {
        if (Name == string.Empty) {
            Debug.Log("Building Hero_Info.Name...");
            // With Twitch integration on, the name comes from a Twitch username, and a null
            // username falls back to a random unique name. The Twitch name is used as given, with
            // no check against Overmap. Either result is cached in Name, so later calls return it
            // unchanged.
            if (TwitchIrc_Single.IsEnabled()) {
                string twitchUsername = TwitchIrc_Single.GetKnightUsername();
                if (twitchUsername == null) {
                    //Select a random name instead
                    Name = GetRandomHeroNameUnique();
                } else {
                    //Use Twitch username
                    Name = twitchUsername;
                }
            } else {
                Name = GetRandomHeroNameUnique();
            }
            
        }
        return Name;
    }

    /// <summary>
    /// Compares without generating a name, so a hero whose name hasn't been built never matches,
    /// even when compare is empty.
    /// </summary>
    public bool NameEquals(string compare) {
        if(Name == string.Empty) return false;
        return Name == compare;
    }

    public bool IsEnemy() {
        return isEnemy;
    }
    
    public bool HasSquad() {
        return true;
    }

    /// <summary>
    /// A linked overmap hero's sheet takes precedence; otherwise the lazily built skeleton supplies
    /// it.
    /// </summary>
    public Texture2D GetSkeletonSpriteSheet() {
        if(overmapHero != null)
            return overmapHero.GetSkeletonSpriteSheet();
        return GetSkeleton().GetSkeletonSpriteSheet();
    }

    public Texture2D GetSkeletonSpriteSheetOvermap() {
        if(overmapHero != null)
            return overmapHero.GetSkeletonSpriteSheetOvermap();
        return GetSkeleton().GetSkeletonSpriteSheetOvermap();
    }

    /// <summary>
    /// Every friendly overmap hero that has a Hero_Info receives the full xp amount; it is not
    /// split between them.
    /// </summary>
    public static void AddExperienceToFriendlyHeroes(int xp) {
        foreach (Overmap_Hero overmapHero in Overmap.heroList) {
            if(!overmapHero.IsEnemy() && overmapHero.heroInfo != null) {
                overmapHero.heroInfo.AddExperience(xp);
            }
        }
    }

    public void AddExperience(int xp) {
        if (level < 9) {
            experience += xp;

            // One call can cross several levels, rolling actions and notifying the overmap hero at
            // each step. Example: level 0 with 90 xp gains 200, giving 290. Subtracting 100 gives
            // level 1 with 190, then subtracting 170 gives level 2 with 20. Since 20 is below 250,
            // the loop stops.
            while(experience >= experiencePerLevel[level] && level < 9) {
                experience -= experiencePerLevel[level];
                level++;
                // The logged level is one-based, so internal level 2 prints as 3.
                Debug.Log("Knight Level Up: " + Name + " -> " + (level+1));

                SetupHeroActions();

                if (overmapHero != null)
                    overmapHero.HeroLevelUp();
            }
        }
    }

    /// <summary>
    /// Each of the four norms is the stat sum over 18, which is 0 to 1 while the sum stays within 0
    /// to 18. Level 3 with levelHealth 6 gives 0.5, and level 9 with levelHealth 9 gives 1.
    /// </summary>
    public float GetLevelHealthNorm() {
        return (level + levelHealth) / 18f;
    }

    public float GetLevelDefenseNorm() {
        return (level + levelDefense) / 18f;
    }

    public float GetLevelSpeedNorm() {
        return (level + levelSpeed) / 18f;
    }

    public float GetLevelAttackNorm() {
        return (level + levelAttack) / 18f;
    }

    public void PrintInfo() {
        string str = string.Empty;
        foreach (Hero_ActionInfo actionInfo in actionInfoList) {
            str += actionInfo.type + "; ";
        }
        Debug.Log(Name+": "+"L"+level+",H"+levelHealth+",D"+levelDefense+",S"+levelSpeed+",A"+levelAttack+";\t" + str);
    }

    /// <summary>
    /// Overwrites all five levels and recomputes everything through SetupAll. Actions must already
    /// be in actionInfoList to receive defense and attack levels.
    /// </summary>
    public void Setup(int level, int levelHealth, int levelDefense, int levelSpeed, int levelAttack) {
        this.level = level;
        this.levelHealth = levelHealth;
        this.levelDefense = levelDefense;
        this.levelSpeed = levelSpeed;
        this.levelAttack = levelAttack;
        SetupAll();
    }

    public void SetupAll() {
        SetupHealth(level+levelHealth);
        SetupDefense(level+levelDefense);
        SetupInvulnAngle(level + levelDefense);
        SetupSpeed(level + levelSpeed);
        SetupAttack(level + levelAttack);
        // With no overmap hero linked, difficulty 0 gives a squad of 10. Presets call
        // SetupSquadMaxUnitAmount again afterwards to choose their own size.
        SetupSquadMaxUnitAmount(0);
        // Respawn uses only the base level, unlike the other stats.
        SetupRespawn(level);
    }

    public void SetupSpeed(int level) {
        // A sum of 9 gives 48 + 0.5 * 29 = 62.5; a sum of 0 gives 48 and a sum of 18 gives 77.
        speed = (48f) + (((level) / 18f) * (77-48));//48 to 77
    }

    public float GetMovementSpeed_FootstepSoundPitch() {
        // Uses the same sum as SetupSpeed but reads the fields directly; a sum of 9 gives a pitch
        // of 1.475.
        int level = this.level + levelSpeed;
        return 1.25f + ((level) / 18f) * (1.70f - 1.25f);//1.25 to 1.7
    }

    public void SetupDefense(int level) {
        // Only actions already in the list are reached; actions added later get no defense level
        // from here until SetupAll runs again.
        foreach (Hero_ActionInfo actionInfo in actionInfoList) {
            actionInfo.SetupDefense(level);
        }
    }

    public void SetupAttack(int level) {
        foreach (Hero_ActionInfo actionInfo in actionInfoList) {
            actionInfo.SetupAttack(level);
        }
    }

    public void SetupRespawn(int level) {
        // Level 0 gives 40 seconds and level 9 gives 30; level 3 gives 40 - 10 * 0.333, about
        // 36.7.
        respawnTimer = 40f - 10f * (level / 9f);
    }

    public void SetupSquadMaxUnitAmount(int difficulty) {
        // A linked overmap hero overrides difficulty: the squad is 60% of its max soldier amount,
        // rounded, so 25 gives 15.
        if (overmapHero != null) {
            squadMaxUnitAmount = Mathf.RoundToInt(overmapHero.GetMaxSoldierAmount() * 0.6f);
        } else {
            switch (difficulty) {
            // Any difficulty outside 0 to 5 falls through to the default and gets 10.
            default:
            case 0:
                //VERY EASY
                squadMaxUnitAmount = 10;
                break;
            case 1:
                //EASY
                squadMaxUnitAmount = 20;
                break;
            case 2:
                //NORMAL
                squadMaxUnitAmount = 30;
                break;
            case 3:
                //HARD
                squadMaxUnitAmount = 40;
                break;

            case 4:
                //VERY HARD
                squadMaxUnitAmount = 50;
                break;

            case 5:
                //Impossible
                squadMaxUnitAmount = 60;
                break;
            }
        }
    }

    public void SetupHealth(int level) {
        // A sum of 9 yields health 150, heroHealthSize 3 and healthAmountPerCombo 21; a sum of 18
        // yields 250, 4 and 30.
        health = Mathf.RoundToInt(50f + ((level) / 18f) * 200);
        heroHealthSize = Mathf.RoundToInt(2f + (level / 18f) * (4-2));
        healthAmountPerCombo = Mathf.RoundToInt(12f + (level / 18f) * 18);
    }

    public void SetupInvulnAngle(int level) {
        // Higher sums widen the angle and shrink the random range and the refresh time. A sum of 0
        // gives 120, 30 and 10 s; a sum of 9 gives 145, 20 and 6.25 s; a sum of 18 gives 170, 10
        // and 2.5 s.
        invulnAngle = Mathf.RoundToInt(120f + ((level) / 18f) * (170-120));
        invulnAngleRandomRange = Mathf.RoundToInt(30f + ((level) / 18f) * (10-30));
        invulnAngleRefreshTimer = 10f - ((level) / 18f) * (10 - 2.5f);
    }

    public void AddHeroActionInfo(Hero_ActionInfo.Type type) {
        // A null Spawn result is dropped, so the list can end up shorter than the number of calls.
        Hero_ActionInfo actionInfo = Hero_ActionInfo.Spawn(type);
        if(actionInfo != null)
            actionInfoList.Add(actionInfo);
    }

    /// <summary>
    /// Spawns a fresh Hero_Action for every passive info on each call. Non-passive entries are
    /// skipped, and null spawns are logged and left out.
    /// </summary>
    public List<Hero_Action> GetPassiveHeroActionList(Hero hero) {
        List<Hero_Action> actionList = new List<Hero_Action>();
        foreach (Hero_ActionInfo actionInfo in actionInfoList) {
            if (!actionInfo.IsPassive()) continue;

            Hero_Action action = Hero_Action.Spawn(actionInfo, hero, null, null);
            if(action != null) {
                actionList.Add(action);
            } else {
                Debug.Log("#### Bug! Null hero action! "+ actionInfo.type);
            }
        }
        return actionList;
    }

    public Hero_Action SpawnHeroAction(Hero hero, UnitAnimation_Hero unitAnimation, ITargetable target) {
        // Filters a copy so that actionInfoList itself stays untouched. Stepping i back after
        // RemoveAt keeps the element that shifted into slot i from being skipped.
        List<Hero_ActionInfo> freeList = new List<Hero_ActionInfo>(actionInfoList);
        for(int i = 0; i < freeList.Count; i++) {
            if(!freeList[i].CanUse() || freeList[i].IsPassive()) {
                freeList.RemoveAt(i);
                i--;
            }
        }
        // Picks uniformly among usable, non-passive actions. ActionSpawned is told only about
        // actions that actually spawned.
        Hero_ActionInfo actionInfo = freeList[UnityEngine.Random.Range(0, freeList.Count)];
        Hero_Action action = Hero_Action.Spawn(actionInfo, hero, unitAnimation, target);
        if(action != null) {
            actionInfo.ActionSpawned(action);
        }

        return action;
    }
    /// <summary>
    /// Maps the base level to an action count: 0–1 gives 1, 2–4 gives 2, 5–7 gives 3, 8–9 gives 4,
    /// and any other level keeps 1. Friendly heroes at level 5 or above get one more, so a friendly
    /// level 6 hero gets 4.
    /// </summary>
    private int GetTotalActionAmount() {
        int actionAmount = 1;
        if (level >= 0 && level <= 1)
            actionAmount = 1;
        if (level >= 2 && level <= 4)
            actionAmount = 2;
        if (level >= 5 && level <= 7)
            actionAmount = 3;
        if (level >= 8 && level <= 9)
            //Max Level
            actionAmount = 4;

        if (!IsEnemy() && level >= 5)
            actionAmount++;
        return actionAmount;
    }

    public void SetupHeroActions() {

        // The list is filled until it holds one more entry than GetTotalActionAmount, so an enemy
        // at level 3 ends with 3 entries. Existing entries are never removed, so a list already at
        // or above that size is left alone.
        int actionAmount = GetTotalActionAmount();

        List<Hero_ActionInfo.Type> allActionsList = Hero_ActionInfo.GetAllTypesList(IsEnemy(), level);
        //remove existing actions
        foreach (Hero_ActionInfo actionInfo in actionInfoList) {
            // Removing every held type here, and each picked type below, keeps this method from
            // adding the same type twice.
            allActionsList.Remove(actionInfo.type);
        }
        
        while (actionInfoList.Count < actionAmount + 1) {

            int randomIndex = UnityEngine.Random.Range(0, allActionsList.Count);
            AddHeroActionInfo(allActionsList[randomIndex]);

            // The type is removed even when Spawn returned null, so the next pass tries a
            // different type.
            allActionsList.RemoveAt(randomIndex);
        }
    }

    public static Hero_Info GetPresetHero(Preset_Hero presetHero, int difficulty) {
        // Preset heroes are always built as enemies.
        return GetMiniHeroInfo(presetHero, difficulty, true);
    }

    public static string GetRandomHeroName() {
        string[] firstName = new string[] {
"Davos", "Stannis", "Merek", "Ulric", "Tybalt", "Borin", "Terrowin", "Rowan", "Fendrel", "Hadrian", "Crewe", "Walter", "Earl", "Geoffrey", "John", "Oliver", "Joseph", "William", "Francis", "Simon", "Charles", "Benedict", "Gregory", "Peter", "Henry", "Frederick", "Walter", "Thomas", "Arthur", "Bryce", "Donald", "Leofrick", "Rulf", "Robin", "Gavin", "Terryn", "Leo", "Cedric", "Josef", "Quinn", "Tristan", "Lance", "Leon", "Nicholas", "Alphonse", "Warren", "Randal", "Urien", "Sam", "Alvin", "Calvin", "Kelvin", "Baldwin"};
string[] secondName = new string[] {
"Mighty", "Strong", "Brave", "Decent", "Loyal", "Just", "Bold", "Honest", "Confident", "Patient", "Noble", "Royal", "Fearless", "Defiant", "Careful", "Intrepid", "Benevolent", "Fighter", "Proud", "Free", "Gracious", "Resolute", "Violent"};
                    // The format is a first name, then " the ", then an epithet, such as "Rowan
                    // the Bold".
                    return "" + firstName[UnityEngine.Random.Range(0, firstName.Length)] + " the " + secondName[UnityEngine.Random.Range(0, secondName.Length)];
                    }

public static string GetRandomHeroNameUnique() {
        string name;
        bool uniqueName;
        // Retries until Overmap reports the name as unique. After 1000 attempts it logs a warning
        // and returns the last candidate, even if that name is taken.
        int loopSafety = 0;
        do {
            name = GetRandomHeroName();
            uniqueName = Overmap.IsHeroNameUnique(name);

            loopSafety++;
            if (loopSafety >= 1000) {
                Debug.LogWarning("Triggered GetRandomHeroNameUnique() overflow safety!");
                break;
            }
        } while (!uniqueName);

        return name;
    }

    /// <summary>
    /// Each preset starts with FovAttack and sets Name directly, so GetName won't generate one. It
    /// adds its fixed actions before Setup so they receive defense and attack levels, then
    /// overrides the squad size set by SetupAll. Example: VillageKnight at difficulty 3 runs
    /// Setup(6, 4, 4, 4, 4) and SetupSquadMaxUnitAmount(1 + 3 / 2 = 3), giving 40 units. Castle
    /// presets always use tier 0, which is 10.
    /// </summary>
    public static Hero_Info GetMiniHeroInfo(Preset_Hero presetHero, int difficulty, bool isEnemy) {
        Hero_Info heroInfo = new Hero_Info(null, isEnemy);
        heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.FovAttack);
        

        switch (presetHero) {
            case Preset_Hero.VillageCaptain:
                heroInfo.Name = "Village Captain";
                heroInfo.Setup(0, difficulty, difficulty, difficulty, difficulty);
                heroInfo.SetupSquadMaxUnitAmount(difficulty/2);
                break;
            case Preset_Hero.VillageCount:
                heroInfo.Name = "Village Count";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Inspire);
                heroInfo.Setup(3, difficulty, difficulty, difficulty, difficulty);
                heroInfo.SetupSquadMaxUnitAmount(difficulty / 2);
                break;
            case Preset_Hero.VillageKnight:
                heroInfo.Name = "Village Knight";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Inspire);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Healing);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_Regeneration);
                heroInfo.Setup(6, 1 + difficulty, 1 + difficulty, 1 + difficulty, 1 + difficulty);
                heroInfo.SetupSquadMaxUnitAmount(2 + difficulty / 2);
                break;

            case Preset_Hero.OutpostCaptain:
                heroInfo.Name = "Outpost Captain";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_ArrowDeflect);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Mortars);
                heroInfo.Setup(0, difficulty, difficulty, difficulty, difficulty);
                heroInfo.SetupSquadMaxUnitAmount(difficulty / 2);
                break;
            case Preset_Hero.OutpostCount:
                heroInfo.Name = "Outpost Count";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_ArrowDeflect);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_UnitRandomHealthButtons);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Mortars);
                heroInfo.Setup(4, difficulty, difficulty, difficulty, difficulty);
                heroInfo.SetupSquadMaxUnitAmount(1+difficulty / 2);
                break;
            case Preset_Hero.OutpostKnight:
                heroInfo.Name = "Outpost Knight";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_ArrowDeflect);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_UnitRandomHealthButtons);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Mortars);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Earthshatter);
                heroInfo.Setup(7, 1 + difficulty, 1 + difficulty, 1 + difficulty, 1 + difficulty);
                heroInfo.SetupSquadMaxUnitAmount(2 + difficulty / 2);
                break;

            case Preset_Hero.CastleCaptain:
                heroInfo.Name = "Castle Captain";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Healing);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_ArrowDeflect);
                heroInfo.Setup(0, difficulty, difficulty, difficulty, difficulty);
                heroInfo.SetupSquadMaxUnitAmount(0);
                break;
            case Preset_Hero.CastleCount:
                heroInfo.Name = "Castle Count";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_ArrowDeflect);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_Regeneration);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Healing);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.ThrowTraps);
                heroInfo.Setup(5, difficulty, difficulty, difficulty, difficulty);
                heroInfo.SetupSquadMaxUnitAmount(0);
                break;
            case Preset_Hero.CastleKnight:
                heroInfo.Name = "Castle Knight";
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_ArrowDeflect);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_Regeneration);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Passive_RiposteWrongButton);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.Healing);
                heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.ThrowTraps);
                heroInfo.Setup(9, 2 + difficulty, 2 + difficulty, 2 + difficulty, 2 + difficulty);
                heroInfo.SetupSquadMaxUnitAmount(0);
                break;
        }

        return heroInfo;
    }











    public static string Save_Static(Hero_Info single) {
        return single.Save();
    }

    /// <summary>
    /// Field order is the format: the string constructor reads each value back by the same index,
    /// so the two must change together. overmapHero is written as its index in Overmap.heroList, or
    /// -1 when unlinked.
    /// </summary>
    public string Save() {
        string[] content = new string[] {
            skeleton == null ? string.Empty : skeleton.Save(),//0
            "" + health,
            "" + heroHealthSize,
            "" + healthAmountPerCombo,
            isEnemy ? "1" : "0",
            "" + invulnAngle,
            "" + invulnAngleRandomRange,
            MyUtils.Save_Float(invulnAngleRefreshTimer),
            MyUtils.Save_Float(respawnTimer),//8
            damageInfo.Save(),
            MyUtils.Save_List(actionInfoList, Hero_ActionInfo.Save_Static, "#HEROACTIONINFOLIST#"),
            overmapHero == null ? "-1" : "" + MyUtils.Save_Index(Overmap.heroList, overmapHero),//overmapHero
            "" + Name,
            "" + squadMaxUnitAmount,//13
            "" + level,
            "" + levelHealth,
            "" + levelDefense,
            "" + levelSpeed,
            "" + levelAttack,
            "" + speed,//19
            };
        return string.Join("#HEROINFO#", content);
    }

    public static Hero_Info Load(string save) {
        return new Hero_Info(save);
    }

    /// <summary>
    /// Reads fields by index from the #HEROINFO# split. Entry 11 is resolved later, and entry 13 is
    /// applied after SetupAll.
    /// </summary>
    public Hero_Info(string save) {
        string[] content = MyUtils.SplitString(save, "#HEROINFO#");
        this.skeleton = GameState.Skeleton.Load(content[0]);
        this.health = int.Parse(content[1]);
        this.heroHealthSize = int.Parse(content[2]);
        this.healthAmountPerCombo = int.Parse(content[3]);
        this.isEnemy = content[4] == "1";
        this.invulnAngle = int.Parse(content[5]);
        this.invulnAngleRandomRange = int.Parse(content[6]);
        this.invulnAngleRefreshTimer = MyUtils.Load_Float(content[7]);
        this.respawnTimer = MyUtils.Load_Float(content[8]);
        this.damageInfo = Damage_Info.Load(content[9]);
        this.actionInfoList = MyUtils.Load_List(content[10], Hero_ActionInfo.Load, "#HEROACTIONINFOLIST#");
        this.Name = content[12];
        this.level = int.Parse(content[14]);
        this.levelHealth = int.Parse(content[15]);
        this.levelDefense = int.Parse(content[16]);
        this.levelSpeed = int.Parse(content[17]);
        this.levelAttack = int.Parse(content[18]);
        this.speed = float.Parse(content[19]);

        // Applies a migration for each earlier save version GameHandler reports, in the order it
        // returns them. 0.08 sets building damage to 5, 0.11 rolls actions for every hero except
        // the Village Captain preset, and 0.13 removes duplicate action types.
        foreach(string str in GameHandler.GetPreviousSaveVersions()) {
            switch (str) {
                case "0.08":
                    Debug.Log("0.08 - Added building damage to Knights");
                    damageInfo.building = 5;
                    break;
                case "0.11":
                    Debug.Log("0.11 - Adding hero actions");
                    if(Name != "Village Captain") {
                        SetupHeroActions();
                    }
                    break;
                case "0.13":
                    Debug.Log("0.13 - Removing duplicate actions");
                    List<Hero_ActionInfo> newList = new List<Hero_ActionInfo>();
                    // Keeps the first entry of each type, drops later entries with the same type,
                    // and preserves the order.
                    foreach (Hero_ActionInfo actionInfo in actionInfoList) {
                        bool add = true;
                        foreach (Hero_ActionInfo newActionInfo in newList) {
                            if(newActionInfo.type == actionInfo.type) {
                                add = false;
                                break;
                            }
                        }
                        if (add) {
                            newList.Add(actionInfo);
                        }
                    }

                    string debugString = "Hero Actions: ";
                    foreach (Hero_ActionInfo actionInfo in actionInfoList) {
                        debugString += actionInfo.type + "; ";
                    }
                    Debug.Log(debugString);
                    actionInfoList = newList;
                    debugString = "New Hero Actions: ";
                    foreach (Hero_ActionInfo actionInfo in actionInfoList) {
                        debugString += actionInfo.type + "; ";
                    }
                    Debug.Log(debugString);
                    break;
            }
        }

        // SetupAll recomputes health, invulnerable angle, speed and respawn values from the loaded
        // levels, overwriting what was just read from entries 1–3, 5–8 and 19.
        SetupAll();
        // Read after SetupAll, whose squad size has no overmapHero linked yet, so the saved one stays.
        this.squadMaxUnitAmount = int.Parse(content[13]);

        // The overmap hero index is resolved only when SaveLoad invokes LinkReferences, and "-1"
        // leaves overmapHero null. The lambda captures content, so the split array stays
        // referenced until then.
        SaveLoad.LinkReferences += ()=>{
            if (content[11] != "-1") {
                overmapHero = MyUtils.Load_Index(Overmap.heroList, content[11]);
            }
        };
    }

}
