/*
 * Shows a singleton intro panel with a hero's name and skills, each skill with its icon, name and
 * description. Awake centres and hides the panel and keeps the continue label in the current
 * language. Show activates the panel, refreshes the skip icon and rebuilds the skill rows for the
 * given hero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Window_HeroIntro : MonoBehaviour {

    public static Window_HeroIntro instance;

    public Transform pfWindow_HeroIntro_SkillItem;
    private MyUtils.DelVoid OnChangeLanguage;

    private void Awake() {
        instance = this;
        // Places the panel at its parent's origin.
        transform.localPosition = Vector3.zero;

        OnChangeLanguage = () => {
            transform.Find("SkipIntro").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Continue).ToUpper();
        };

        // Sets the text immediately, then again on each language change until OnDestroy
        // unsubscribes it.
        OnChangeLanguage();
        Localization.onChangeLanguage += OnChangeLanguage;

        // Keeps the panel hidden until Show is called.
        Hide_Instance();
    }

    private void OnChangeInput() {
        // The skip prompt shows the sprite for the Dash action under the current input.
        transform.Find("SkipIntro").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Dash);
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= OnChangeLanguage;
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(Hero hero) {
        instance.Show_Instance(hero);
    }

    private void Show_Instance(Hero hero) {
        gameObject.SetActive(true);
        // Sets the icon on each Show, even when no input change has been raised since Start.
        OnChangeInput();

        transform.Find("Name").Find("Text").GetComponent<Text>().text = hero.heroInfo.GetName();

        Font nameFont = transform.Find("Name").Find("Text").GetComponent<Text>().font;
        // Sums each character's glyph width at font size 40; characters the font has no info for
        // add nothing.
        float nameWidth = 0f;
        foreach (char nameChar in hero.heroInfo.GetName()) {
            CharacterInfo charInfo;
            if (nameFont.GetCharacterInfo(nameChar, out charInfo, 40)) {
                nameWidth += charInfo.vert.width;
            }
        }

        Hero_Info heroInfo = hero.heroInfo;

        Transform skillContainer = transform.Find("SkillContainer");
        // Removes the rows left by a previous Show before this hero's rows are added.
        MyUtils.DestroyChildren(skillContainer);
        int skillIndex = 0;
        for (int i = 0; i < heroInfo.actionInfoList.Count; i++) {
            Hero_ActionInfo actionInfo = heroInfo.actionInfoList[i];
            // Dash entries get no row, and skillIndex advances only for rows that are added, so
            // the rows stay contiguous.
            if (actionInfo.type == Hero_ActionInfo.Type.Dash) continue;

            Transform skillTransform = Instantiate(pfWindow_HeroIntro_SkillItem);
            skillTransform.SetParent(skillContainer, false);
            // Rows step 94 units downward, so the third row sits at y = -188.
            skillTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -94 * skillIndex);
            skillTransform.Find("Icon").GetComponent<Image>().sprite = SpriteHolder.GetSprite(actionInfo.type);
            skillTransform.Find("Name").GetComponent<Text>().text = Hero_ActionInfo.GetName(actionInfo.type);
            skillTransform.Find("Description").GetComponent<Text>().text = Hero_ActionInfo.GetDescription(actionInfo.type);

            skillIndex++;
        }

    }

}
