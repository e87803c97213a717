/*
 * Runs the timed super-self combo in one static slot ticked by Update_Static, tinting the player
 * red with a pulse, adding a time-scale effect and showing a timer window. Kills reported through
 * AddKill count toward an achievement, and DestroySelf undoes the tint, effect and window and
 * tells the player the combo ended.
 */
using UnityEngine;

public class Combo_SuperSelf {

    public static Combo_SuperSelf instance;
    float timer;
    float timerMax;
    float[] effects;

    Material playerMaterial;
    Color matColor;
    float colorFloat;
    float colorSpeed;

    int kills;


    public Combo_SuperSelf(Material playerMaterial) {
        // Replacing an active instance runs its full teardown, including Combo_SuperSelf_End and
        // removing the time-scale effect, before this one adds the effect again.
        if (instance != null) {
            instance.DestroySelf();
        }
        instance = this;

        kills = 0;

        effects = GameState.comboInfo.GetEffect(Player.Combo.SuperSelf) as float[];

        this.playerMaterial = playerMaterial;
        matColor = new Color(1f, 0f, 0f);
        colorFloat = 1f;
        colorSpeed = 1.5f;
        playerMaterial.color = matColor;

        // effects[0] is the duration, effects[1] the dash recharge multiplier.
        timer = effects[0];
        timerMax = effects[0];

        TimeScaleManager.AddEffect(TimeScaleManager.Effect.Combo_SuperSelf, false);

        Window_Combo_SuperSelf.Show();
    }

    public static void AddKill(int amount) {
        if (instance == null) return;
        instance.kills += amount;

        // The achievement is tried on every kill once the count reaches 30, not only when it first
        // crosses 30.
        if (instance.kills >= 30) {
            Steamworks_Stats.TryAchievement("kill30UnitsSuperSelf");
        }
    }


    public static bool IsActive() {
        return instance != null;
    }
    public static float GetDashRechargeModifier() {
        if (IsActive()) {
            return instance.effects[1];
        } else {
            return 1f;
        }
    }

    public static void Cancel() {
        if (instance != null) {
            instance.Cancel_Instance();
        }
    }
    /// <summary>
    /// Cancelling only zeroes the timer; the teardown happens on the next Update.
    /// </summary>
    void Cancel_Instance() {
        timer = 0f;
    }

    void Update() {

        timer -= TimeScaleManager.GetDeltaTime(TimeScaleManager.TimeType.Combo_SuperSelfTimer);

        Window_Combo_SuperSelf.RefreshBar(timer / timerMax);

        colorFloat += Time.unscaledDeltaTime * colorSpeed;
        // Green and blue rise from 1 and wrap back to 0.5, pulsing between pink and white about
        // every 0.33s, or 0.07s at speed 7.
        matColor.g = colorFloat;
        matColor.b = colorFloat;
        if (colorFloat > 1f) {
            colorFloat = 0.5f;
        }

        if (timer <= 1f) {
            colorSpeed = 7f;
        }

        if (timer <= 0f) {
            DestroySelf();
        }

        playerMaterial.color = matColor;
    }

    void DestroySelf() {

        matColor.g = 1f;
        matColor.b = 1f;

        instance = null;
        playerMaterial.color = matColor;

        Player.instance.Combo_SuperSelf_End();

        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_SuperSelf);

        Window_Combo_SuperSelf.Hide();
    }


    // static

    public static void Init_Static() {
        instance = null;
    }

    public static void Update_Static() {
        if (instance != null) instance.Update();
    }
}
