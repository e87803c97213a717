/*
 * Animates a pair of letterbox bars, Top and Bot, that grow to a target height and shrink back to
 * zero. Everything goes through one static instance set in Awake. Show_Instance stores a target
 * and a signed rate. Update then moves both bars by that rate each frame until the target or zero
 * is reached, and deactivates the window when it reaches zero. Hide cuts the window off at once
 * with no animation.
 */
using UnityEngine;

public class Window_CinematicBars : MonoBehaviour {
    
    public enum State {
        Show,
        Hide,
    }

    /// <summary>
    /// Set in Awake; every static method goes through it, so a window must have woken before any of
    /// them is called.
    /// </summary>
    private static Window_CinematicBars instance;

    private RectTransform topTransform;
    private RectTransform botTransform;
    /// <summary>
    /// Only y ever changes; x stays 0, so each bar's width comes from its anchors alone.
    /// </summary>
    private Vector3 sizeDelta;
    private float timer;
    /// <summary>
    /// Signed rate: positive while showing and negative while hiding, because it is maxSize / timer
    /// and a Hide makes maxSize negative.
    /// </summary>
    private float sizeIncPerSecond;
    private float maxSize;
    private bool isActive;
    private State state;

    private void Awake() {
        instance = this;
        // Zero position and offsets make the window's rect match its anchors on the parent.
        transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        transform.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        transform.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
        topTransform = transform.Find("Top").GetComponent<RectTransform>();
        botTransform = transform.Find("Bot").GetComponent<RectTransform>();
        sizeDelta = Vector2.zero;
        topTransform.sizeDelta = sizeDelta;
        botTransform.sizeDelta = sizeDelta;
        Hide_Instance();
    }

    private void Update() {
        // isActive turns false once either end is reached. Update also stops entirely once
        // Hide_Instance deactivates the object.
        if (!isActive) return;

        // Example: Show(1, State.Show) gives 150 units per second, so after half a second of
        // frames the bars are 75 high.
        sizeDelta.y += sizeIncPerSecond * Time.deltaTime;

        topTransform.sizeDelta = sizeDelta;
        botTransform.sizeDelta = sizeDelta;
        
        switch (state) {
            case State.Show:
                // Any overshoot on the last frame is clamped back to the target before the
                // animation stops.
                if (sizeDelta.y >= maxSize) {
                    sizeDelta.y = maxSize;
                    topTransform.sizeDelta = sizeDelta;
                    botTransform.sizeDelta = sizeDelta;
                    isActive = false;
                }
                break;

            case State.Hide:
                if (sizeDelta.y <= 0) {
                    sizeDelta.y = 0;
                    topTransform.sizeDelta = sizeDelta;
                    botTransform.sizeDelta = sizeDelta;
                    isActive = false;
                    Hide_Instance();
                }
                break;
        }
    }
    
    private void Show_Instance(float timer, float maxSize, State state) {
        gameObject.SetActive(true);

        // For Hide the maxSize argument is ignored and the last stored size is negated, also on a
        // second Hide. Example: shown at 150 over 1s, then hidden over 0.5s gives -150/0.5 = -300
        // units per second.
        if (state == State.Hide)
            maxSize = -Mathf.Abs(this.maxSize);

        this.timer = timer;
        this.maxSize = maxSize;
        this.state = state;
        sizeIncPerSecond = maxSize / timer;
        isActive = true;

        // Only Show restarts from zero; a Hide starts from whatever height the bars already have.
        switch (state) {
            case State.Show:
                sizeDelta = Vector2.zero;
                topTransform.sizeDelta = sizeDelta;
                botTransform.sizeDelta = sizeDelta;
                break;
        }
    }

    /// <summary>
    /// Deactivates immediately; use Show with State.Hide to animate the bars away instead.
    /// </summary>
    public static void Hide() {
        instance.Hide_Instance();
    }
    
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }
    
    public static void Show(float timer, float maxSize, State state) {
        instance.Show_Instance(timer, maxSize, state);
    }
    public static void Show(float timer, State state) {
        instance.Show_Instance(timer, 150f, state);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    /// <summary>
    /// activeSelf stays true while the bars animate in or out, and until a hide animation finishes.
    /// </summary>
    private bool IsVisible() {
        return gameObject.activeSelf;
    }

}
