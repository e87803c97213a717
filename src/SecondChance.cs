/*
 * Runs a timed button challenge in which the player must hit five prompted buttons before a
 * five-second fail timer runs out. The constructor sets the single instance, opens the window and
 * spawns the first prompt above the player. Update_Static must be called each frame to tick the
 * timer. Each SecondChance_Button reports its outcome through ButtonTrigger, which scores it and
 * spawns the next prompt. Five correct presses complete the challenge and an empty timer fails it;
 * either way DestroySelf clears instance, which stops updates and makes IsActive false.
 */
using System;
using UnityEngine;

/// <summary>
/// The Second_Chance system
/// </summary>
public class SecondChance {

    public enum ButtonTriggerType {
        TimedOut,
        Perfect,
        Correct,
        Wrong,
    }

    private enum State {
        Init,
    }

    private const float failTimerMax = 5f;

    public static SecondChance instance;

    private int correctButtons;
    private SecondChance_Button activeButton;
    private State state;
    private float failTimer;

    public SecondChance() {
        instance = this;

        state = State.Init;
        correctButtons = 0;
        failTimer = failTimerMax;

        Window_SecondChance.Show();
        Window_SecondChance.RefreshBar(failTimer/failTimerMax);
        Window_SecondChance.SetCorrect(0);

        activeButton = SecondChance_Button.Spawn(Player.GamepadButton.X, Player.instance.GetPosition() + new Vector3(0, 20));
    }



    private void Update() {
        switch (state) {
            case State.Init:

                break;
        }

        // Unscaled time keeps the countdown running at real speed whatever Time.timeScale is set
        // to.
        failTimer -= Time.unscaledDeltaTime;

        Window_SecondChance.RefreshBar(failTimer/failTimerMax);

        if (failTimer <= 0f) {
            // Failed!
            Player.instance.SecondChance_Failed();
            Window_SecondChance.Hide();
            DestroySelf();
        }
    }

    private void DestroySelf() {
        // Removes a prompt still on screen when the timer runs out; after a button report,
        // activeButton is already null.
        if (activeButton != null) {
            activeButton.DestroySelf();
        }
        instance = null;
    }

    private static Player.GamepadButton[] gamepadButtons = new Player.GamepadButton[] { 
        Player.GamepadButton.X, 
        Player.GamepadButton.Y, 
        Player.GamepadButton.A, 
        Player.GamepadButton.B 
    };
    private Player.GamepadButton GetRandomGamepadButton() {
        return gamepadButtons[UnityEngine.Random.Range(0, gamepadButtons.Length)];
    }

    public static void ButtonTrigger(SecondChance_Button secondChance_Button, ButtonTriggerType buttonTriggerType) {
        // Valid only while IsActive is true, since it calls through the static instance.
        instance.ButtonTrigger_Instance(secondChance_Button, buttonTriggerType);
    }
    public void ButtonTrigger_Instance(SecondChance_Button secondChance_Button, ButtonTriggerType buttonTriggerType) {

        // Cleared first because the reporting button destroys itself right after this call, so
        // DestroySelf must not destroy it a second time.
        activeButton = null;

        switch (buttonTriggerType) {
            case ButtonTriggerType.Perfect:
                Player.instance.SecondChance_ButtonCorrect(true);
                correctButtons++;
                // Each correct press buys back one second, capped at the maximum: 4.3 s becomes 5
                // s, not 5.3 s.
                failTimer += 1f;
                if (failTimer > failTimerMax) { failTimer = failTimerMax; }
                Window_SecondChance.SetMessage(Localization.GetString(Localization.Key.Perfect).ToUpper() + "!", new Color(0f, 1f, 0f));
                break;
            case ButtonTriggerType.Correct:
                Player.instance.SecondChance_ButtonCorrect(false);
                Window_SecondChance.SetMessage(Localization.GetString(Localization.Key.Correct).ToUpper() + "!", new Color(0f, 1f, 0f));
                correctButtons++;
                failTimer += 1f;
                if (failTimer > failTimerMax) { failTimer = failTimerMax; }
                break;
            // Wrong and TimedOut only show a message; the count and timer are left alone, so the
            // countdown keeps running.
            case ButtonTriggerType.Wrong:
                Window_SecondChance.SetMessage(Localization.GetString(Localization.Key.Wrong).ToUpper() + "!", new Color(0f, 1f, 0f));
                break;
            case ButtonTriggerType.TimedOut:
                Window_SecondChance.SetMessage(Localization.GetString(Localization.Key.Timeout).ToUpper() + "!", new Color(0f, 1f, 0f));
                break;
        }
        Window_SecondChance.SetCorrect(correctButtons);

        if (correctButtons >= 5) {
            Player.instance.SecondChance_Completed();
            Window_SecondChance.SecondChance_Completed();
            // The window stays up three more seconds to show completion, while the instance is
            // cleared right away.
            FunctionTimer.NewTimer(Window_SecondChance.Hide, 3f);
            DestroySelf();
        } else {
            activeButton = SecondChance_Button.Spawn(GetRandomGamepadButton(), Player.instance.GetPosition() + new Vector3(0, 20));
        }
    }

    public static bool IsActive() {
        return instance != null;
    }

    public static void Update_Static() {
        if (instance != null) {
            instance.Update();
        }
    }
    public static void Init_Static() {
        instance = null;
    }
}
