/*
 * Shows one gamepad prompt with a shrinking circle around it and reports the player's timing to
 * SecondChance. Spawn builds the button sprite and a child circle, adds this component and calls
 * Init. Each frame, Update shrinks the circle using unscaled time, makes it opaque in the perfect
 * zone and checks the four action buttons. A matching press reports Perfect or Correct, and a
 * circle that reaches zero reports TimedOut; in both cases the object destroys itself.
 */
using UnityEngine;

public class SecondChance_Button : MonoBehaviour {

    private bool isInit;
    private Player.GamepadButton gamepadButton;
    private Transform circleTransform;
    private SpriteRenderer circleSpriteRenderer;
    private Vector3 circleScale;
    private float circleScaleSize;
    private float circleScaleSpeed;


    private void Init(Player.GamepadButton gamepadButton, Transform circleTransform, SpriteRenderer circleSpriteRenderer) {
        isInit = true;
        this.gamepadButton = gamepadButton;
        this.circleTransform = circleTransform;
        this.circleSpriteRenderer = circleSpriteRenderer;
        circleScaleSize = 5f;
        circleScaleSpeed = 6.5f;
        circleScale = new Vector3(circleScaleSize, circleScaleSize);
        circleTransform.localScale = circleScale;
    }

    private void Update() {
        // Update does nothing until Init has stored the circle references.
        if (!isInit) return;

        // The circle shrinks from 5 to 2 at 6.5 per second, about 0.46 s, and then from 2 to 0 at
        // 5 per second, another 0.4 s.
        circleScaleSize -= Time.unscaledDeltaTime * circleScaleSpeed;
        circleScale.x = circleScaleSize;
        circleScale.y = circleScaleSize;

        if (circleScaleSize <= 2f) {
            circleSpriteRenderer.color = new Color(1, 1, 1, 1);
            circleScaleSpeed = 5f;
        } else {
            circleSpriteRenderer.color = new Color(1, 1, 1, 0.2f);
        }

        circleTransform.localScale = circleScale;

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_Y) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Counter)) {
            // A press of one of the other three buttons fails this check and changes nothing, and
            // the timeout check is skipped on that frame. The 2 threshold below is the same one
            // that makes the circle opaque, so an opaque circle means a press counts as Perfect.
            if (InputHandler.GetButtonDown(InputHandler.GetButtonAction(gamepadButton))) {
                // CORRECT BUTTON!
                if (circleScaleSize <= 2f) {
                    // Perfect timing!
                    SecondChance.ButtonTrigger(this, SecondChance.ButtonTriggerType.Perfect);
                } else {
                    // Aproximate timing
                    SecondChance.ButtonTrigger(this, SecondChance.ButtonTriggerType.Correct);
                }
                // Destroyed after reporting, because SecondChance drops its reference to this
                // button before it handles the report.
                DestroySelf();
            }
        } else {
            // Not pressed
            if (circleScaleSize <= 0f) {
                // Timed out
                SecondChance.ButtonTrigger(this, SecondChance.ButtonTriggerType.TimedOut);
                DestroySelf();
            }
        }
    }

    public void DestroySelf() {
        Destroy(gameObject);
    }

    public static SecondChance_Button Spawn(Player.GamepadButton gamepadButton, Vector3 position) {
        GameObject gameObject = new GameObject();
        gameObject.name = "SecondChance_Button";
        SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = InputHandler.GetSprite(InputHandler.GetButtonAction(gamepadButton));
        // The button sprite draws at order 11000, above the circle's 10000.
        spriteRenderer.sortingOrder = 11000;
        gameObject.transform.position = position;
        gameObject.transform.localScale = new Vector3(5, 5);
        gameObject.layer = 13;

        SecondChance_Button secondChance_Button = gameObject.AddComponent<SecondChance_Button>();


        GameObject circleGameObject = new GameObject();
        circleGameObject.name = "Circle";
        // As a child, the circle's local scale is multiplied by the parent's scale of 5.
        circleGameObject.transform.parent = gameObject.transform;
        circleGameObject.transform.localPosition = Vector3.zero;
        circleGameObject.layer = 13;

        SpriteRenderer circleSpriteRenderer = circleGameObject.AddComponent<SpriteRenderer>();
        circleSpriteRenderer.sprite = SpriteHolder.instance.s_Circle;
        circleSpriteRenderer.color = new Color(1, 1, 1, 0.2f);
        circleSpriteRenderer.sortingOrder = 10000;

        secondChance_Button.Init(gamepadButton, circleGameObject.transform, circleSpriteRenderer);

        return secondChance_Button;
    }
}
