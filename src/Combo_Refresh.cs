/*
 * Runs the timed refresh combo in one static slot that Update_Static ticks each frame. While it is
 * active, GetDashRechargeModifier returns effect 0 instead of 1, the window bar shows the
 * remaining share of the effect 1 duration, and the player material pulses; ending restores white
 * and hides the window.
 */
using UnityEngine;

public class Combo_Refresh {

    public static Combo_Refresh instance;
    float timer;
    float timerMax;
    float[] effects;

    Material playerMaterial;
    Color matColor;
    float colorFloat;
    float colorSpeed;


    public Combo_Refresh(Material playerMaterial) {
        if (instance != null) {
            instance.DestroySelf();
        }
        instance = this;

        effects = GameState.comboInfo.GetEffect(Player.Combo.Refresh) as float[];

        this.playerMaterial = playerMaterial;
        matColor = new Color(1f, 1f, 1f);
        colorFloat = 1f;
        colorSpeed = 1.5f;
        playerMaterial.color = matColor;

        timerMax = effects[1];
        timer = timerMax;

        Window_Combo_Refresh.Show();
    }

    public static bool IsActive() {
        return instance != null;
    }
    public static float GetDashRechargeModifier() {
        if (IsActive()) {
            return instance.effects[0];
        } else {
            return 1f;
        }
    }

    void Update() {

        // The timer runs on its own time-scale channel while the pulse uses unscaled time, so the
        // pulse keeps its pace under slow motion.
        timer -= TimeScaleManager.GetDeltaTime(TimeScaleManager.TimeType.Combo_RefreshTimer);

        Window_Combo_Refresh.RefreshBar(timer / timerMax);

        colorFloat += Time.unscaledDeltaTime * colorSpeed;
        // Red and green climb from 0 to 1 and wrap while blue stays 1, one cycle per 0.67s, about
        // 0.14s once speed is 7 in the last second.
        if (colorFloat > 1f) {
            colorFloat = 0f;
        }
        matColor.r = colorFloat;
        matColor.g = colorFloat;

        if (timer <= 1f) {
            colorSpeed = 7f;
        }

        if (timer <= 0f) {
            DestroySelf();
        }

        playerMaterial.color = matColor;
    }

    void DestroySelf() {

        matColor.r = 1f;
        matColor.g = 1f;

        instance = null;
        playerMaterial.color = matColor;

        Window_Combo_Refresh.Hide();
    }


    // static

    public static void Init_Static() {
        instance = null;
    }

    public static void Update_Static() {
        if (instance != null) instance.Update();
    }

}
