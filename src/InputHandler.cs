/*
 * Wraps Rewired input for one main player, tracks which device (keyboard or gamepad, and which
 * gamepad family) was used last, and answers button and axis queries by ButtonAction name. Init
 * must run first: it binds the Rewired players, builds platform key names, seeds the fake-input
 * table and hooks Update and LateUpdate into the per-frame callbacks of Dont_Destroy_Creator. Each
 * Update runs queued onUpdate callbacks, routes joysticks through a second select player so the
 * one pressing Menu_Select or StartButton becomes the main player's only joystick, detects device
 * changes and caches the movement axes. Fake inputs are set during onUpdate and, for a press,
 * cleared in onLateUpdate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class InputHandler {

    public enum InputDevice {
        Gamepad,
        Keyboard
    }

    public enum GamepadType {
        Xbox,
        Playstation,
        SteamController
    }


    public enum ButtonAction {
        Attack_X,
        Attack_Y,
        Counter,
        Dash,
        ComboWindow,

        Menu_Down,
        Menu_Up,
        Menu_Left,
        Menu_Right,
        Menu_Select,
        Menu_Back,
        Menu_Next,
        Menu_Prev,
        StartButton,
        SelectButton,

        RunOvermapSim,

        Menu_Action_1,
        Menu_Action_2,

        Gamepad_CapsLock,
        Gamepad_Delete,
    }

    /// <summary>
    /// Press lasts one frame because its reset is queued on onLateUpdate; Hold sets the state
    /// without queuing any reset, so it stays true.
    /// </summary>
    public enum FakeInputStateAction {
        Press,
        Hold
    }

    /// <summary>
    /// Stays Keyboard until CheckLastActiveInputDevice first sees an active controller.
    /// </summary>
    public static InputDevice activeInputDevice = InputDevice.Keyboard;
    public static GamepadType activeGamepadType = GamepadType.Xbox;
    private static string[] connectedJoysticks;

    /// <summary>
    /// Base button and axis names mapped to platform-prefixed names in Init; Windows and any
    /// unlisted platform get an empty prefix.
    /// </summary>
    private static Dictionary<string, string> PlatformKeys;

    private static bool isInit = false;
    /// <summary>
    /// Set the first time a non-null controller is seen, so only later null-to-controller changes
    /// count as reconnections.
    /// </summary>
    private static bool hasConnectedController = false;

    /// <summary>
    /// Read only inside Init, which runs once, so changing it afterwards does not rebind the main
    /// player.
    /// </summary>
    public static int playerId = 0;
    private static bool waitForMenuReset = false;



    /// <summary>
    /// Injected per-action state checked before Rewired in GetButton and GetButtonDown; Init gives
    /// every enum value an entry so those lookups never miss a key.
    /// </summary>
    private static Dictionary<ButtonAction, bool> FakeInputButtonActionDic;



    /// <summary>
    /// Invoked whenever the active controller changes and from TriggerOnChangeInput;
    /// ClearChangeInputFuncs drops every subscriber at once.
    /// </summary>
    public static MyUtils.DelVoid onChangeInput;
    public static MyUtils.DelVoid onControllerDisconnected;
    public static MyUtils.DelVoid onControllerReconnected;


    /// <summary>
    /// One-shot queues: Update and LateUpdate null them before invoking, so each callback runs once
    /// and any callback added while they run waits for the next frame.
    /// </summary>
    public static MyUtils.DelVoid onUpdate;
    public static MyUtils.DelVoid onLateUpdate;

    /// <summary>
    /// player is the main player; playerSelectController is Rewired player 1, which collects all
    /// joysticks so a press on any of them can be detected.
    /// </summary>
    public static Rewired.Player player;
    public static Rewired.Player playerSelectController;
    private static Rewired.Controller lastActiveController;
    /// <summary>
    /// Set when a joystick becomes active and cleared in LateUpdate, so GetButtonDown reports
    /// nothing between those two points and the press that woke the gamepad is not also acted on.
    /// </summary>
    private static bool ignoreNextFrameInputs;

    public static void Init() {
        // Repeat calls return here, so the event and per-frame hooks are added only once.
        if (isInit) return;
        isInit = true;

        player = Rewired.ReInput.players.GetPlayer(playerId);
        lastActiveController = null;
        playerSelectController = Rewired.ReInput.players.GetPlayer(1);
        // Joysticks plugged in later are handed to the select player as they appear.
        Rewired.ReInput.ControllerConnectedEvent += OnControllerConnected;

        PlatformKeys = new Dictionary<string, string>();

        string prefix = string.Empty;
        // For example, on Linux "AButton" maps to "L_AButton" and on macOS to "M_AButton".
        switch (Application.platform) {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
                prefix = string.Empty;
                break;
            case RuntimePlatform.LinuxPlayer:
                prefix = "L_";
                break;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXDashboardPlayer:
                prefix = "M_";
                break;
        }
        PlatformKeys["AButton"] = prefix + "AButton";
        PlatformKeys["BButton"] = prefix + "BButton";
        PlatformKeys["XButton"] = prefix + "XButton";
        PlatformKeys["YButton"] = prefix + "YButton";

        PlatformKeys["LeftJoystickHorizontal"] = prefix + "LeftJoystickHorizontal";
        PlatformKeys["LeftJoystickVertical"] = prefix + "LeftJoystickVertical";
        PlatformKeys["RightJoystickHorizontal"] = prefix + "RightJoystickHorizontal";
        PlatformKeys["RightJoystickVertical"] = prefix + "RightJoystickVertical";

        PlatformKeys["LBumper"] = prefix + "LBumper";
        PlatformKeys["RBumper"] = prefix + "RBumper";
        PlatformKeys["SelectButton"] = prefix + "SelectButton";
        PlatformKeys["StartButton"] = prefix + "StartButton";

        FakeInputButtonActionDic = new Dictionary<ButtonAction, bool>();
        foreach (ButtonAction value in Enum.GetValues(typeof(ButtonAction))) {
            FakeInputButtonActionDic[value] = false;
        }

        // Without these hooks no per-frame work in this class runs at all.
        Dont_Destroy_Creator.updateFunc += Update;
        Dont_Destroy_Creator.lateUpdateFunc += LateUpdate;
    }

    public static void ClearChangeInputFuncs() {
        onChangeInput = null;
    }


    /// <summary>
    /// Always returns the gamepad sprite for the current gamepad type, whatever device is active.
    /// </summary>
    public static Sprite GetSpriteGamepad(ButtonAction buttonAction) {
        return SpriteHolder.GetSprite(activeGamepadType, buttonAction);
    }

    public static Sprite GetSprite(ButtonAction buttonAction) {
        if (activeInputDevice == InputDevice.Gamepad) {
            return SpriteHolder.GetSprite(activeGamepadType, buttonAction);
        } else {
            // Keyboard branch: looks up the key bound in Options for the action, with colored
            // variants for the attack, counter, dash, select, back and menu action keys.
            switch (buttonAction) {
            case ButtonAction.Attack_X: return SpriteHolder.GetSpriteBlue(Options.K_Attack_X);
            case ButtonAction.Attack_Y: return SpriteHolder.GetSpriteYellow(Options.K_Attack_Y);
            case ButtonAction.Counter: return SpriteHolder.GetSpriteRed(Options.K_Counter);
            case ButtonAction.Dash: return SpriteHolder.GetSpriteGreen(Options.K_Dash);
            case ButtonAction.ComboWindow: return SpriteHolder.GetSprite(Options.K_ComboWindow);
            case ButtonAction.Menu_Down: return SpriteHolder.GetSprite(Options.K_Move_Down);
            case ButtonAction.Menu_Up: return SpriteHolder.GetSprite(Options.K_Move_Up);
            case ButtonAction.Menu_Left: return SpriteHolder.GetSprite(Options.K_Move_Left);
            case ButtonAction.Menu_Right: return SpriteHolder.GetSprite(Options.K_Move_Right);

            case ButtonAction.Menu_Select: return SpriteHolder.GetSpriteGreen(Options.K_Menu_Select);
            case ButtonAction.Menu_Back: return SpriteHolder.GetSpriteRed(Options.K_Menu_Back);

            case ButtonAction.Menu_Next: return SpriteHolder.GetSprite(Options.K_Menu_Next);
            case ButtonAction.Menu_Prev: return SpriteHolder.GetSprite(Options.K_Menu_Prev);

            case ButtonAction.StartButton: return SpriteHolder.GetSprite(Options.K_StartButton);
            case ButtonAction.SelectButton: return SpriteHolder.GetSprite(Options.K_SelectButton);

            case ButtonAction.RunOvermapSim: return SpriteHolder.GetSprite(Options.K_RunOvermapSim);


            case ButtonAction.Menu_Action_1: return SpriteHolder.GetSpriteBlue(Options.K_Menu_Action_1);
            case ButtonAction.Menu_Action_2: return SpriteHolder.GetSpriteYellow(Options.K_Menu_Action_2);
            }

            // Actions with no case above, such as Gamepad_CapsLock and Gamepad_Delete, fall
            // through to the empty key sprite.
            return SpriteHolder.instance.keyboardEmptyKey;
        }
    }



    public static ButtonAction GetButtonAction(Player.GamepadButton gamepadButton) {
        switch (gamepadButton) {
        // default shares the X case, so any unlisted button maps to Attack_X.
        default:
        case Player.GamepadButton.X: return ButtonAction.Attack_X;
        case Player.GamepadButton.Y: return ButtonAction.Attack_Y;
        case Player.GamepadButton.A: return ButtonAction.Dash;
        case Player.GamepadButton.B: return ButtonAction.Counter;
        }
    }



    private static void Update() {
        if (onUpdate != null) {
            // The queue is detached before invoking so callbacks that enqueue more work do not run
            // in this same frame.
            MyUtils.DelVoid onUpdateCopy = onUpdate;
            onUpdate = null;
            onUpdateCopy();
        }
        HandleSelectController();
        CheckLastActiveInputDevice();


        // Axes are read fresh every frame; for a raw value of (1, 1) the normalized copy is about
        // (0.707, 0.707), and a zero vector stays zero.
        movementVector.x = player.GetAxis("Move_Horizontal");
        movementVector.y = player.GetAxis("Move_Vertical");
        movementVectorNormalized = movementVector.normalized;

        secondaryMovementVector.x = player.GetAxis("MoveSecondary_Horizontal");
        secondaryMovementVector.y = player.GetAxis("MoveSecondary_Vertical");
        secondaryMovementVectorNormalized = secondaryMovementVector.normalized;
    }

    private static void LateUpdate() {
        if (onLateUpdate != null) {
            MyUtils.DelVoid onLateUpdateCopy = onLateUpdate;
            onLateUpdate = null;
            onLateUpdateCopy();
        }
        // Ends the frame-long suppression of GetButtonDown started in CheckLastActiveInputDevice.
        ignoreNextFrameInputs = false;
    }


    private static void HandleSelectController() {
        // Refills only when the select player holds no joysticks at all.
        if (playerSelectController.controllers.joystickCount == 0) {
            // Assign all Joysticks to the Select player so anything that has focus can use them
            foreach (Rewired.Joystick joystick in Rewired.ReInput.controllers.Joysticks) {
                Debug.Log("Assigning controller to playerSelectController: " + joystick.name);
                playerSelectController.controllers.AddController(joystick, true);
            }
        }
        // The local lastActiveController hides the static field of the same name; the main
        // player's joysticks are replaced only when the pressing controller is not already one of
        // them.
        if (playerSelectController.GetButtonDown("Menu_Select") || playerSelectController.GetButtonDown("StartButton")) {
            Rewired.Controller lastActiveController = playerSelectController.controllers.GetLastActiveController();
            if (!player.controllers.ContainsController(lastActiveController)) {
                Debug.Log("Controller in use: " + lastActiveController.name);
                player.controllers.ClearControllersOfType(Rewired.ControllerType.Joystick);
                player.controllers.AddController(lastActiveController, false);
            }
        }
    }

    private static void OnControllerConnected(Rewired.ControllerStatusChangedEventArgs args) {
        // Keyboard and mouse connections are ignored; only joysticks join the select player.
        if (args.controllerType != Rewired.ControllerType.Joystick) return;

        Rewired.Joystick joystickController = Rewired.ReInput.controllers.GetJoystick(args.controllerId);
        playerSelectController.controllers.AddController(joystickController, true);
    }

    private static void CheckLastActiveInputDevice() {
        Rewired.Controller newActiveController = player.controllers.GetLastActiveController();
        // A reference comparison, so switching between two joysticks also counts as a device
        // change.
        if (lastActiveController != newActiveController) {
            //Changed Input Device
            if (newActiveController == null) {
                Debug.Log("Controller Disconnected!");
                lastActiveController = newActiveController;

                // On a null controller activeInputDevice keeps its old value, so the disconnect
                // event fires only if a gamepad was in use.
                if (IsActiveInput_Gamepad())
                    if (onControllerDisconnected != null) onControllerDisconnected();
            } else {
                // A controller active again after a disconnect is the reconnection; the first one
                // after Init is not.
                if (lastActiveController == null && hasConnectedController)
                    if (onControllerReconnected != null) onControllerReconnected();
                hasConnectedController = true;
                lastActiveController = newActiveController;

                // default is grouped with keyboard and mouse, so any type other than joystick
                // counts as keyboard.
                switch (lastActiveController.type) {
                default:
                case Rewired.ControllerType.Keyboard:
                case Rewired.ControllerType.Mouse:
                    activeInputDevice = InputDevice.Keyboard;
                    Debug.Log("Activated Input Device: " + activeInputDevice);
                    break;
                case Rewired.ControllerType.Joystick:
                    activeInputDevice = InputDevice.Gamepad;
                    // Reset to Xbox first so a name match below is the only way to get
                    // Playstation; SteamController is never chosen here.
                    activeGamepadType = GamepadType.Xbox;
                    
                    Debug.Log("Controller Info: "+ lastActiveController.name + "; "+ lastActiveController.hardwareName + "; "+ lastActiveController.hardwareIdentifier + "; " + (lastActiveController as Rewired.Joystick).hardwareTypeGuid);
                    // Case-insensitive substring test on the controller name, e.g. "Sony DualShock
                    // 4" becomes Playstation.
                    if (lastActiveController.name.ToLower().Contains("dualshock") || lastActiveController.name.ToLower().Contains("sony") || lastActiveController.name.ToLower().Contains("playstation") || lastActiveController.name.ToLower().Contains("ps3") || lastActiveController.name.ToLower().Contains("ps4")) {
                        activeGamepadType = GamepadType.Playstation;
                    }
                    Debug.Log("Activated Input Device: "+ activeInputDevice + "; "+ activeGamepadType);
                    ignoreNextFrameInputs = true;
                    break;
                }
            }
            //Since Input Device changed, do change input stuff
            if (onChangeInput != null) onChangeInput();
        }
    }

    public static bool IsActiveInput_Gamepad() {
        return activeInputDevice == InputDevice.Gamepad;
    }

    public static bool IsActiveInput_Keyboard() {
        return activeInputDevice == InputDevice.Keyboard;
    }

    public static void TriggerOnChangeInput() {
        if (onChangeInput != null) onChangeInput();
    }

    /// <summary>
    /// Nothing changes now: the next Update sets the state to true, and for a press it also queues
    /// a reset that the same frame's LateUpdate applies, so GetButton and GetButtonDown see it for
    /// exactly that frame.
    /// </summary>
    public static void FakeInputButtonActionState(ButtonAction buttonAction, FakeInputStateAction fakeInputStateAction = FakeInputStateAction.Press) {
        Debug.Log("FakeInputButtonActionState( "+ buttonAction +" , "+ fakeInputStateAction +" )");
        onUpdate += delegate {
            FakeInputButtonActionDic[buttonAction] = true;
            if (fakeInputStateAction == FakeInputStateAction.Press) {
                onLateUpdate += delegate {
                    FakeInputButtonActionDic[buttonAction] = false;
                };
            }
        };
    }
    /// <summary>
    /// Delegates to FakeInputButtonActionState after the given timer through FunctionTimer.
    /// </summary>
    public static void FakeInputButtonActionStateTimer(ButtonAction buttonAction, float timer, FakeInputStateAction fakeInputStateAction = FakeInputStateAction.Press) {
        FunctionTimer.NewTimer(delegate {
            FakeInputButtonActionState(buttonAction, fakeInputStateAction);
        }, timer);
    }

    public static bool GetButton(ButtonAction buttonAction) {
        // The enum name is the Rewired action name, e.g. Attack_X queries "Attack_X"; a fake state
        // wins over the real device.
        if (FakeInputButtonActionDic[buttonAction]) return true;

        return player.GetButton(string.Empty + buttonAction);
    }

    /// <summary>
    /// Reads Rewired directly, with no fake state and no post-switch suppression.
    /// </summary>
    public static bool GetButtonRepeating(ButtonAction buttonAction) {
        return player.GetButtonRepeating(string.Empty + buttonAction);
    }

    public static bool GetButtonDown(ButtonAction buttonAction) {
        // The post-switch suppression is checked before fake input, so it also hides injected
        // presses.
        if (ignoreNextFrameInputs) return false;
        if (FakeInputButtonActionDic[buttonAction]) return true;

        return player.GetButtonDown(string.Empty + buttonAction);
    }

    static Vector3 movementVector = Vector3.zero;
    static Vector3 movementVectorNormalized = Vector3.zero;
    static Vector3 secondaryMovementVector = Vector3.zero;
    static Vector3 secondaryMovementVectorNormalized = Vector3.zero;
    static Vector3 Vector3zero = Vector3.zero;

    /// <summary>
    /// These getters return the values cached by the latest Update, not live reads.
    /// </summary>
    public static Vector3 GetMovementVector() {
        return movementVector;
    }

    public static Vector3 GetMovementVectorNormalized() {
        return movementVectorNormalized;
    }

    public static Vector3 GetSecondaryMovementVector() {
        return secondaryMovementVector;
    }

    public static Vector3 GetSecondaryMovementVectorNormalized() {
        return secondaryMovementVectorNormalized;
    }

}
