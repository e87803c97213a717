/*
 * Drives the combo input overlay. Awake builds a list of the known combos from
 * GameState.comboInfo. Show_Instance opens the window under a time-scale slowdown, and each
 * AddGamepadButton_Instance call adds one pressed-button icon. On the fourth button the sequence
 * is matched against the known combos and the result, or null, is passed to Player.ComboCompleted;
 * a match is announced with its name, flashes and a scale tween before a named timer hides the
 * window. CancelCombo_Instance abandons a sequence early, and Update keeps the direction arrow on
 * the player and turned toward the movement input.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Window_Combo : MonoBehaviour {
    
    public static Window_Combo instance;

    private Transform comboContainer;
    /// <summary>
    /// Buttons pressed in the current sequence, in order; cleared after the fourth press or on
    /// cancel.
    /// </summary>
    private List<Player.GamepadButton> gamepadButtons;
    /// <summary>
    /// True from Show_Instance until the fourth button or a cancel; IsActive reports it.
    /// </summary>
    private bool comboActive;
    private Transform directionArrow;
    private GameObject knownCombos;
    public Transform pfWindow_Combo_Item;
    /// <summary>
    /// Multicast of per-row sprite updates; it stays null when no combos are known, hence the null
    /// check in OnChangeInput.
    /// </summary>
    private MyUtils.DelVoid singleOnChangeInput;
    /// <summary>
    /// Relabels the header and then every known-combo row; invoked on each language change.
    /// </summary>
    private MyUtils.DelVoid singleOnChangeLanguage;
    private BitmapFontLabel bitmapFontLabelComboName;

    private void Awake() {
        // When this check fails, nothing below is initialised and instance is not set.
        if (!Overmap.AlreadyRanInit()) return;
        instance = this;
        transform.localPosition = Vector3.zero;

        singleOnChangeLanguage = delegate {
            transform.Find("KnownCombos").Find("_0").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.KnownCombos);
        };
        // Run once now to set the header; rows added later set their own text directly when
        // created.
        singleOnChangeLanguage();
        Localization.onChangeLanguage += OnChangeLanguage;

        // Parked on the last frame so the flashes rest until PlayStart replays them after a
        // completed combo.
        transform.Find("Button_1").Find("Flash").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Button_2").Find("Flash").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Button_3").Find("Flash").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Button_4").Find("Flash").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Flash_LeftUp").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Flash_LeftDown").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Flash_RightUp").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Flash_RightDown").GetComponent<ImageAnimator>().GoToLastFrame();

        comboContainer = transform.Find("ComboContainer");
        directionArrow = transform.Find("DirectionArrow");
        gamepadButtons = new List<Player.GamepadButton>();
        comboActive = false;
        knownCombos = transform.Find("KnownCombos").gameObject;

        singleOnChangeInput = null;

        Transform knownCombosContainer = transform.Find("KnownCombos").Find("Container");
        // Clears any existing rows before the list is built.
        MyUtils.DestroyChildren(knownCombosContainer);
        int buttonCombosCount = 0;
        foreach (Player.Combo combo in GameState.comboInfo.GetKnownCombos()) {
            Transform knownComboTransform = Instantiate(pfWindow_Combo_Item);
            knownComboTransform.SetParent(knownCombosContainer, false);
            // Rows stack 20 units apart downward: the third row sits at y = -40.
            knownComboTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -20 * buttonCombosCount);
            // The row name is the combo's enum text. Show_Instance parses it back with
            // GetEnumFromString, so it must stay parseable.
            knownComboTransform.name = "" + combo;

            knownComboTransform.Find("Text").GetComponent<Text>().text = GameState.ComboInfo.GetComboText(combo);
            Text comboText = knownComboTransform.Find("Text").GetComponent<Text>();
            // Each row adds its relabel to the window's handler, which OnDestroy unsubscribes.
            singleOnChangeLanguage += delegate {
                comboText.text = GameState.ComboInfo.GetComboText(combo);
            };

            knownComboTransform.Find("InsufficientBars").gameObject.SetActive(false);
            string barString = "";
            // One "I" per bar of cost, so a cost of 3 gives "III".
            for (int i = 0; i < GameState.ComboInfo.GetComboBarCost(combo); i++)
                barString += "I";
            knownComboTransform.Find("Cost").GetComponent<Text>().text = barString;

            Player.GamepadButton[] buttons = GameState.ComboInfo.GetComboButtons(combo);
            // Reads the first four buttons of each combo into Button_1 to Button_4, so each combo
            // must supply at least four.
            for (int g = 0; g < 4; g++) {
                // Declared inside the loop so each closure below captures its own action and
                // image.
                InputHandler.ButtonAction buttonAction;
                Image buttonImage = knownComboTransform.Find("Button_" + (g+1)).GetComponent<Image>();
                switch (buttons[g]) {
                    // Any other button value falls through to the X attack.
                    default:
                    case Player.GamepadButton.X: buttonAction = InputHandler.ButtonAction.Attack_X; break;
                    case Player.GamepadButton.Y: buttonAction = InputHandler.ButtonAction.Attack_Y; break;
                    case Player.GamepadButton.A: buttonAction = InputHandler.ButtonAction.Dash; break;
                    case Player.GamepadButton.B: buttonAction = InputHandler.ButtonAction.Counter; break;
                }
                // Sprites are not set here. They are filled in whenever OnChangeInput runs, which
                // Show_Instance does first, so they use whatever InputHandler.GetSprite returns at
                // that time.
                singleOnChangeInput += () => {
                    buttonImage.sprite = InputHandler.GetSprite(buttonAction);
                };
            }

            buttonCombosCount++;
        }
        // The background grows with the row count: three combos give a height of 30 + 60 = 90.
        transform.Find("KnownCombos").Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(220, 30 + 20 * buttonCombosCount);

        bitmapFontLabelComboName = transform.Find("ComboName_Label").GetComponent<BitmapFontLabel>();
        bitmapFontLabelComboName.SetText("");
        bitmapFontLabelComboName.SetScale(130);
        
        Hide_Instance();
    }

    private void OnChangeInput() {
        if (singleOnChangeInput != null) singleOnChangeInput();
    }

    private void OnChangeLanguage() {
        singleOnChangeLanguage();
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= OnChangeLanguage;
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void Update() {
        Vector3 inputDirection = InputHandler.GetMovementVectorNormalized();
        // Atan2 gives the input's angle from the +x axis, converted to degrees. With no input both
        // parts are 0 and the arrow points along +x.
        float angle = Mathf.Atan2(inputDirection.y, inputDirection.x) * Mathf.Rad2Deg;
        directionArrow.localEulerAngles = new Vector3(0, 0, angle);

        // The player's world position goes to screen space through the main camera, then into the
        // UI camera's world space, then into the window's local space. z is dropped so the arrow
        // stays on the window plane.
        Vector3 posWorld = Player.instance.GetPosition();
        posWorld = Camera.main.WorldToScreenPoint(posWorld);
        posWorld = UICanvas.uiCamera.ScreenToWorldPoint(posWorld);
        posWorld = transform.InverseTransformPoint(posWorld);
        posWorld.z = 0;
        directionArrow.localPosition = posWorld;
    }

    public static bool IsActive() {
        return instance.comboActive;
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }
    
    private void Show_Instance() {
        // Refreshes the row sprites before the window becomes visible.
        OnChangeInput();
        
        gameObject.SetActive(true);
        knownCombos.SetActive(true);
        bitmapFontLabelComboName.SetText("");
        transform.Find("Button_1").gameObject.SetActive(true);
        transform.Find("Button_2").gameObject.SetActive(true);
        transform.Find("Button_3").gameObject.SetActive(true);
        transform.Find("Button_4").gameObject.SetActive(true);
        transform.Find("Button_1").Find("Flash").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Button_2").Find("Flash").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Button_3").Find("Flash").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Button_4").Find("Flash").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Flash_LeftUp").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Flash_LeftDown").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Flash_RightUp").GetComponent<ImageAnimator>().GoToLastFrame();
        transform.Find("Flash_RightDown").GetComponent<ImageAnimator>().GoToLastFrame();
        // Cancels a pending delayed hide left by an earlier combo or cancel, which would otherwise
        // close this new one.
        FunctionTimer.StopAllTimer("WindowComboHide");
        TimeScaleManager.AddEffect(TimeScaleManager.Effect.Combo_Slowdown);
        comboActive = true;
        directionArrow.gameObject.SetActive(true);
        Sound_Manager.PlaySound(myNameSpace.Sound.BulletTime_In, Player.instance.GetPosition());
        
        // Removes the icons of the previous sequence; Destroy takes effect at the end of the
        // frame.
        foreach (Transform t in comboContainer)
            Destroy(t.gameObject);

        Transform knownCombosContainer = transform.Find("KnownCombos").Find("Container");
        int currentBars = Player.instance.GetSpecialsBars();
        foreach (Transform knownCombo in knownCombosContainer) {
            Player.Combo combo = MyUtils.GetEnumFromString<Player.Combo>(knownCombo.name);
            // Example: with 2 bars, a combo costing 3 shows its InsufficientBars marker and one
            // costing 2 does not.
            knownCombo.Find("InsufficientBars").gameObject.SetActive(currentBars < GameState.ComboInfo.GetComboBarCost(combo));
        }
    }

    public static void AddGamepadButton(Player.GamepadButton button) {
        instance.AddGamepadButton_Instance(button);
    }
    
    private void AddGamepadButton_Instance(Player.GamepadButton button) {
        // In the tutorial only Y presses are recorded; any other button returns before an icon or
        // sound is made.
        if (GameState_Tutorial.active && button != Player.GamepadButton.Y) return;

        GameObject buttonGO = new GameObject();
        buttonGO.transform.parent = comboContainer;
        buttonGO.name = "ComboButton";
        buttonGO.transform.localScale = Vector3.one;
        buttonGO.AddComponent<RectTransform>();
        buttonGO.GetComponent<RectTransform>().sizeDelta = new Vector2(35, 35);
        // Icons are 35 wide and placed 40 units apart: the first at x 0, the fourth at x 120.
        buttonGO.transform.localPosition = new Vector3(gamepadButtons.Count * 40, 0, 0);
        Image buttonImage = buttonGO.AddComponent<Image>();
        InputHandler.ButtonAction buttonAction;
        switch (button) {
            default:
            case Player.GamepadButton.X: buttonAction = InputHandler.ButtonAction.Attack_X; break;
            case Player.GamepadButton.Y: buttonAction = InputHandler.ButtonAction.Attack_Y; break;
            case Player.GamepadButton.A: buttonAction = InputHandler.ButtonAction.Dash; break;
            case Player.GamepadButton.B: buttonAction = InputHandler.ButtonAction.Counter; break;
        }
        buttonImage.sprite = InputHandler.GetSprite(buttonAction);

        Sound_Manager.PlaySound(myNameSpace.Sound.ComboButton, Player.instance.GetPosition());
        
        gamepadButtons.Add(button);
        // The fourth button ends the sequence whether or not it matches a combo.
        if (gamepadButtons.Count >= 4) {
            knownCombos.SetActive(false);
            Player.Combo? comboTypeComplete;
            bool comboCompleted = TryComboComplete(out comboTypeComplete);
            Player.ComboCompleted(comboTypeComplete);
            // The list is cleared here, but the icons remain until the destroy below or the next
            // Show_Instance.
            ComboClear();
            
            // A failed match leaves null, which is not SuperSlash, so the closing sound plays.
            if (comboTypeComplete != Player.Combo.SuperSlash)
                Sound_Manager.PlaySound(myNameSpace.Sound.BulletTime_Out, Player.instance.GetPosition());
            
            comboActive = false;
            directionArrow.gameObject.SetActive(false);
            if (comboCompleted) {
                transform.Find("Button_1").gameObject.SetActive(false);
                transform.Find("Button_2").gameObject.SetActive(false);
                transform.Find("Button_3").gameObject.SetActive(false);
                transform.Find("Button_4").gameObject.SetActive(false);
                foreach (Transform t in comboContainer)
                    Destroy(t.gameObject);

                // Spike, and any combo without its own case, use the default branch.
                switch (comboTypeComplete) {
                    default:
                        bitmapFontLabelComboName.SetText(Localization.GetString(Localization.Key.Combo_Spike).ToUpper());
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(255, 227, 0, 255));
                        break;
                    case Player.Combo.Whirlwind:
                        bitmapFontLabelComboName.SetText(Localization.GetString(Localization.Key.Combo_Whirlwind).ToUpper());
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(0, 160, 255, 255));
                        break;
                    case Player.Combo.Healing:
                        bitmapFontLabelComboName.SetText(Localization.GetString(Localization.Key.Combo_Healing).ToUpper());
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(36, 225, 0, 255));
                        break;
                    case Player.Combo.Inspire:
                        bitmapFontLabelComboName.SetText(Localization.GetString(Localization.Key.Combo_Inspire).ToUpper());
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(36, 225, 0, 255));
                        break;
                    case Player.Combo.Shield:
                        bitmapFontLabelComboName.SetText(Localization.GetString(Localization.Key.Combo_Shield).ToUpper());
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(36, 225, 0, 255));
                        break;
                    case Player.Combo.Flurry:
                        bitmapFontLabelComboName.SetText(Localization.GetString(Localization.Key.Combo_Flurry).ToUpper());
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(255, 127, 28, 255));
                        break;
                    case Player.Combo.Earthshatter:
                        bitmapFontLabelComboName.SetText(Localization.GetString(Localization.Key.Combo_Earthshatter).ToUpper());
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(255, 127, 28, 255));
                        break;
                    case Player.Combo.Refresh:
                        bitmapFontLabelComboName.SetText(Localization.GetString(Localization.Key.Combo_Refresh).ToUpper());
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(36, 225, 0, 255));
                        break;
                    case Player.Combo.Bolt:
                        bitmapFontLabelComboName.SetText(Localization.GetString(Localization.Key.Combo_Bolt).ToUpper());
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(255, 227, 0, 255));
                        break;
                    case Player.Combo.SuperSelf:
                        bitmapFontLabelComboName.SetText(Localization.GetString(Localization.Key.Combo_SuperSelf).ToUpper());
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(255, 58, 242, 255));
                        break;
                    case Player.Combo.SuperSlash:
                        bitmapFontLabelComboName.SetText(Localization.GetString(Localization.Key.Combo_SuperSlash).ToUpper());
                        bitmapFontLabelComboName.SetColor(MyUtils.GetColor255(255, 58, 242, 255));
                        break;
                }

                // The flashes go to the outer bottom corners of the first and last letters, found
                // by stepping half the sprite bounds from each letter's position, then 5 units
                // further out. Each side is skipped when the label returns no letter.
                Transform rightmostLetter = bitmapFontLabelComboName.GetRightmostLetter();
                Transform leftmostLetter = bitmapFontLabelComboName.GetLeftmostLetter();
                if (leftmostLetter != null) {
                    Vector3 posLeft = transform.Find("Flash_LeftUp").position;
                    posLeft.x = leftmostLetter.position.x - leftmostLetter.GetComponent<SpriteRenderer>().bounds.size.x / 2;
                    posLeft.y = leftmostLetter.position.y - leftmostLetter.GetComponent<SpriteRenderer>().bounds.size.y / 2;
                    transform.Find("Flash_LeftUp").position = posLeft + new Vector3(-5, 0f);
                    transform.Find("Flash_LeftDown").position = posLeft + new Vector3(-5, 0f);
                }

                if (rightmostLetter != null) {
                    Vector3 posRight = transform.Find("Flash_RightUp").position;
                    posRight.x = rightmostLetter.position.x + rightmostLetter.GetComponent<SpriteRenderer>().bounds.size.x / 2;
                    posRight.y = rightmostLetter.position.y - rightmostLetter.GetComponent<SpriteRenderer>().bounds.size.y / 2;
                    transform.Find("Flash_RightUp").position = posRight + new Vector3(5f, 0f);
                    transform.Find("Flash_RightDown").position = posRight + new Vector3(5f, 0f);
                }
                
                transform.Find("Flash_LeftUp").GetComponent<ImageAnimator>().PlayStart();
                transform.Find("Flash_LeftDown").GetComponent<ImageAnimator>().PlayStart();
                transform.Find("Flash_RightUp").GetComponent<ImageAnimator>().PlayStart();
                transform.Find("Flash_RightDown").GetComponent<ImageAnimator>().PlayStart();
                
                // Three chained tweens lasting 0.2 s in total: stretch to 1 x 2.2 by 0.05 s, widen
                // to 1.9 x 1.4 by 0.1 s, and settle back to 1 x 1 by 0.2 s. They ignore time scale
                // so the combo slowdown does not stretch them.
                LeanTween.scale(bitmapFontLabelComboName.gameObject, new Vector3(1, 2.2f), .05f).setEase(LeanTweenType.linear).setIgnoreTimeScale(true);
                LeanTween.scale(bitmapFontLabelComboName.gameObject, new Vector3(1.9f, 1.4f), .05f).setEase(LeanTweenType.linear).setDelay(.05f).setIgnoreTimeScale(true);
                LeanTween.scale(bitmapFontLabelComboName.gameObject, new Vector3(1f, 1f), .1f).setEase(LeanTweenType.easeOutQuint).setDelay(.1f).setIgnoreTimeScale(true);
            }
            // Super combos hide after 0.6 s and all others after 1 s. The timer name matches the
            // one Show_Instance stops.
            if ((comboTypeComplete == Player.Combo.SuperSlash) || (comboTypeComplete == Player.Combo.SuperSelf))
                FunctionTimer.NewTimer (Hide, 0.6f, "WindowComboHide", true, true);
            else
                FunctionTimer.NewTimer (Hide, 1f, "WindowComboHide", false, true);
        }
    }

    public static void CancelCombo(bool hideInstant = false) {
        instance.CancelCombo_Instance(hideInstant);
    }

    private void CancelCombo_Instance(bool hideInstant) {
        // Has no effect when no combo is in progress.
        if (IsActive()) {
            ComboClear();
            Sound_Manager.PlaySound(myNameSpace.Sound.BulletTime_Out, Player.instance.GetPosition());
            TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_Slowdown);
            comboActive = false;
            directionArrow.gameObject.SetActive(false);
            // hideInstant closes the window now; otherwise the same named 1 s timer as a finished
            // combo is used.
            if (hideInstant)
                Hide_Instance();
            else
                FunctionTimer.NewTimer(Hide, 1f, "WindowComboHide", false, true);
        }
    }
    
    private bool IsComboCorrect(params Player.GamepadButton[] buttons) {
        // Length and order must match exactly: X,X,Y,A matches only a combo whose buttons are
        // X,X,Y,A.
        if (gamepadButtons.Count == buttons.Length) {
            for (int i = 0; i < gamepadButtons.Count; i++) {
                if (gamepadButtons[i] != buttons[i])
                    return false;
            }
            return true;
        }
        return false;
    }

    private Player.Combo? ComboGetCompleted() {
        // The first known combo in list order that matches wins; no match gives null.
        foreach (Player.Combo combo in GameState.comboInfo.GetKnownCombos()) {
            if (IsComboCorrect(GameState.ComboInfo.GetComboButtons(combo)))
                return combo;
        }
        return null;
    }

    private void ComboClear() {
        gamepadButtons.Clear();
    }
    
    private bool TryComboComplete(out Player.Combo? ret) {
        ret = ComboGetCompleted();
        // TestEnoughComboBars runs for any match before CanActivateCombo decides. A combo that
        // cannot activate is reported as null, so no name is shown.
        if (ret != null) Player.instance.TestEnoughComboBars((Player.Combo) ret);
        if ((ret != null) && !Player.instance.CanActivateCombo((Player.Combo) ret)) ret = null;
        return ret != null; 
    }
}
