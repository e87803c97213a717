/*
 * Builds and updates a singleton list panel with one entry per Hero_Info, stacked vertically under
 * the "Container" child. AddHero instantiates an entry prefab and fills in the avatar texture,
 * four stat bars and a row of skill icons. It stores the entry in a dictionary keyed by the hero,
 * so that UpdateHeroDead can later find that entry and drive its respawn bar. Awake must have set
 * instance before any static call, because every static method goes through it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Window_HeroInfoList : MonoBehaviour {

    public static Window_HeroInfoList instance;

    public Transform pfWindow_HeroInfoList_Single;
    public Transform pfWindow_HeroInfoList_Skill;
    public Transform pfWindow_HeroInfoList_SkillIcon;

    private Transform container;
    /// <summary>
    /// Running vertical offset that grows by 92 per added entry (87 height plus a 5 gap); nothing
    /// resets it, so entries keep stacking for the lifetime of the panel.
    /// </summary>
    private float nextItemYPos;

    /// <summary>
    /// Lookup from hero to its entry; adding the same hero twice replaces the mapping, leaving the
    /// older entry on screen but no longer updated.
    /// </summary>
    private Dictionary<Hero_Info, Transform> heroInfoTransformDic;

    private void Awake() {
        instance = this;
        heroInfoTransformDic = new Dictionary<Hero_Info, Transform>();
        container = transform.Find("Container");
        // Removes any children the Container already holds before entries are added.
        MyUtils.DestroyChildren(container);
    }

    private void OnChangeInput() {
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    public static void Hide() {
        instance.gameObject.SetActive(false);
    }

    public static void Show() {
        instance.gameObject.SetActive(true);
    }

    public static void UpdateHeroDead(Hero_Info heroInfo, float respawnTimer, float respawnTimerMax) {
        // Heroes never passed to AddHero are ignored here.
        if (instance.heroInfoTransformDic.ContainsKey(heroInfo)) {
            Transform heroInfoTransform = instance.heroInfoTransformDic[heroInfo];
            // A timer at or below zero hides the bar instead of showing an empty fill.
            if (respawnTimer <= 0f) {
                heroInfoTransform.Find("RespawnBar").gameObject.SetActive(false);
            } else {
                heroInfoTransform.Find("RespawnBar").gameObject.SetActive(true);
                // Fill is the elapsed fraction of the respawn time, e.g. max 10 and timer 4 give
                // an x scale of 0.6.
                heroInfoTransform.Find("RespawnBar").Find("Bar").Find("BarIn").localScale = new Vector3((respawnTimerMax - respawnTimer) / respawnTimerMax, 1f);
            }
        }
    }

    public static void AddHero(Hero_Info heroInfo) {
        instance.AddHero_Instance(heroInfo);
    }

    private void AddHero_Instance(Hero_Info heroInfo) {
        Transform entryTransform = Instantiate(pfWindow_HeroInfoList_Single);
        heroInfoTransformDic[heroInfo] = entryTransform;
        entryTransform.SetParent(container, false);

        entryTransform.Find("RespawnBar").gameObject.SetActive(false);

        UnitSkeleton heroAvatarUnitSkeleton = entryTransform.Find("Avatar").Find("Body").GetComponent<UnitSkeleton>();
        entryTransform.Find("Avatar").Find("Body").GetComponent<MeshRenderer>().material.mainTexture = heroInfo.GetSkeletonSpriteSheetOvermap();
        heroAvatarUnitSkeleton.Init(new Sprite_Tiles(), 0f);

        // Each bar's fill width is its x scale, set from the matching normalized value on the
        // hero.
        entryTransform.Find("Stats_Health").Find("Bar").Find("BarIn").localScale = new Vector3(heroInfo.GetLevelHealthNorm(), 1f);
        entryTransform.Find("Stats_Speed").Find("Bar").Find("BarIn").localScale = new Vector3(heroInfo.GetLevelSpeedNorm(), 1f);
        entryTransform.Find("Stats_Defense").Find("Bar").Find("BarIn").localScale = new Vector3(heroInfo.GetLevelDefenseNorm(), 1f);
        entryTransform.Find("Stats_Attack").Find("Bar").Find("BarIn").localScale = new Vector3(heroInfo.GetLevelAttackNorm(), 1f);

        Transform skillContainer = entryTransform.Find("SkillContainer");

        // Clears whatever skill icons the prefab carries before adding this hero's own.
        MyUtils.DestroyChildren(skillContainer);

        int skillListPos = 0;
        foreach (Hero_ActionInfo actionInfo in heroInfo.actionInfoList) {
            // Skipped types do not advance skillListPos, so the icons that are shown stay
            // contiguous.
            if (!Hero_ActionInfo.ShowTypeInGameSceneHeroWindow(actionInfo.type)) continue;

            Transform skillTransform = Instantiate(pfWindow_HeroInfoList_SkillIcon);
            skillTransform.SetParent(skillContainer, false);
            // Icons sit 35 units apart, so the third shown icon is at x = 70.
            skillTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(35 * skillListPos, 0f);
            skillTransform.Find("Icon").GetComponent<Image>().sprite = SpriteHolder.GetSprite(actionInfo.type);

            skillListPos++;
        }

        float height = 87f;
        entryTransform.Find("BackgroundLines").GetComponent<RectTransform>().sizeDelta = new Vector2(200f, height);
        // Each entry is placed at the current offset plus its height: the first at y = 87, the
        // second at y = 179.
        entryTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, nextItemYPos + height);
        nextItemYPos += height + 5f;
    }
}
