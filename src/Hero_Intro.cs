/*
 * Runs a knight intro sequence. The constructor takes over camera, controls and time scale, shows
 * a random localized intro line beside the hero and opens the intro window, and EndIntro undoes
 * each of those changes. A static instance and the b_IsActive flag let other code reach the
 * running intro through Cancel, TryCancel and Continue. Update counts down a 0.2 second grace
 * period on the Hero_Intro time type, and TryCancel and Continue act only once it has elapsed.
 */
using System;
using UnityEngine;

public class Hero_Intro {

    private static Hero_Intro instance;
    private static bool b_IsActive;

    /// <summary>
    /// Resets only the flag; instance keeps the last intro object.
    /// </summary>
    public static void Init() {
        b_IsActive = false;
    }

    public static bool IsActive() {
        return b_IsActive;
    }

    private Hero hero;
    private float timer;
    private float timerToCancel;

    private Effect_Text effectText;

    /// <summary>
    /// Only one intro is tracked: a new one replaces the static instance and marks the intro
    /// active.
    /// </summary>
    public Hero_Intro(Hero hero) {
        instance = this;
        b_IsActive = true;

        this.hero = hero;
        GameHandler.activeControls = false;
        GameHandler.forceActiveCamera = true;
        TimeScaleManager.AddEffect(TimeScaleManager.Effect.Hero_Intro, true);
        timer = 2.8f;
        timerToCancel = 0.2f;

        // The text spawns 10 units right of and 5 units above the hero, showing one of six
        // localized lines chosen at random.
        effectText = GameObject.Instantiate(SpriteHolder.instance.t_pfEffect_Text, hero.GetPosition() + new Vector3(10f, 5f), Quaternion.identity).gameObject.GetComponent<Effect_Text>();
        {
            //display random message
            string[] messages = new string[] {
                Localization.GetString(Localization.Key.KnightIntro_1),
                Localization.GetString(Localization.Key.KnightIntro_2),
                Localization.GetString(Localization.Key.KnightIntro_3),
                Localization.GetString(Localization.Key.KnightIntro_4),
                Localization.GetString(Localization.Key.KnightIntro_5),
                Localization.GetString(Localization.Key.KnightIntro_6),
            };
            effectText.Setup(messages[UnityEngine.Random.Range(0, messages.Length)], 0.07f);
        }

        hero.CancelActiveHeroAction();
        hero.PlayAnimHeroIntro();

        GameHandler.SetCameraMoveSpeedModifier(3f);
        GameHandler.SetZoom(50f);
        // The camera follows a point 10 units above the hero for as long as this delegate is set;
        // EndIntro clears it.
        GameHandler.GetCameraFollowPosition = ()=> (hero.GetPosition() + new Vector3(0, 10f));

        GameHandler.EffectsCamera_Enable(0.3f, 0.4f);
        hero.SetHealthButtonsVisible(false);
        hero.ChangeLayerToEffectsCamera(true);
        FunctionUpdater.NewFunc(Update, "Hero_Intro");
        Window_HeroInfoList.Hide();

        Window_HeroIntro.Show(hero);
    }

    /// <summary>
    /// Returns true once the grace period has elapsed, measured with Hero_Intro delta time.
    /// </summary>
    private bool Update() {
        timerToCancel -= TimeScaleManager.GetDeltaTime(TimeScaleManager.TimeType.Hero_Intro);

        if(timerToCancel <= 0) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reverses the constructor's changes: camera speed back to 1, zoom reset, follow cleared,
    /// time-scale effect removed, controls restored, health buttons and layer restored, and
    /// b_IsActive cleared.
    /// </summary>
    private void EndIntro() {
        GameHandler.SetCameraMoveSpeedModifier(1f);
        GameHandler.SetZoomReset();
        effectText.DestroySelf();
        GameHandler.GetCameraFollowPosition = null;
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Hero_Intro);
        GameHandler.activeControls = true;
        GameHandler.forceActiveCamera = false;
        GameHandler.EffectsCamera_Disable(0.3f);
        hero.SetHealthButtonsVisible(true);
        hero.ChangeLayerToEffectsCamera(false);
        b_IsActive = false;

        Window_HeroIntro.Hide();
        hero.StopAnimHeroIntro();
        Window_HeroInfoList.Show();
    }

    private void Cancel_Instance() {
        timer = 0f;
    }

    /// <summary>
    /// Unlike TryCancel, it skips the grace-period check.
    /// </summary>
    public static void Cancel() {
        if (IsActive() && instance != null) {
            instance.Cancel_Instance();
        }
    }

    public static void TryCancel() {
        if (IsActive() && instance != null) {
            if(instance.timerToCancel <= 0f)
                instance.Cancel_Instance();
        }
    }

    /// <summary>
    /// The only path here that calls EndIntro, and only after the grace period.
    /// </summary>
    public static void Continue() {
        if (IsActive() && instance != null) {
            if (instance.timerToCancel <= 0f)
                instance.EndIntro();
        }
    }

}
