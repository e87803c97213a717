/*
 * A timed shield that finds its sprite renderer on the child named Sprite, lives 10 seconds of
 * scaled time, and fades its alpha at 2 per second over the last half second before destroying
 * itself.
 */
using UnityEngine;

public class Combo_Shield : MonoBehaviour {

    BoxCollider2D boxCollider;
    SpriteRenderer spriteRenderer;
    Color color;

    float timer;

    void Awake() {
        boxCollider = transform.Find("Sprite").GetComponent<BoxCollider2D>();
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        timer = 10f;
        color = new Color(1f, 1f, 1f, 1f);
    }

    void Update() {

        timer -= Time.deltaTime;

        if (timer <= 0.5f) {
            color.a -= 2f * Time.deltaTime;
            spriteRenderer.color = color;
        }

        if (timer <= 0f) {
            DestroySelf();
        }
    }

    void DestroySelf() {
        GameObject.Destroy(gameObject);
    }

}
