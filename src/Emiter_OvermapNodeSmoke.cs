/*
 * Emits smoke puffs at a node: while active, Update adds a new animated puff every 0.1 to 0.2
 * seconds and ticks every existing one. The caller drives Update until DestroySelf is called.
 * DestroySelf stops new puffs and registers a FunctionUpdater callback that keeps ticking until
 * the last puff has finished. The parent object is left in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Emiter_OvermapNodeSmoke {

    private static Sprite[] spriteList;
    private Transform parent;
    private SpriteRenderer spriteRenderer;
    private List<Single> singleList;
    private float timer;
    private bool bDestroySelf;
    private bool bIsFullyDestroyed;

    public Emiter_OvermapNodeSmoke(Transform parent) {
        if (spriteList == null) {
            spriteList = Resources.LoadAll<Sprite>("OvermapNodeSmoke");
        }

        this.parent = parent;
        singleList = new List<Single>();
    }

    public void Update() {
        timer -= Time.deltaTime;
        // The timer starts at 0, so the first puff appears on the first Update; adding to the
        // timer instead of resetting it carries leftover time from a long frame.
        if (!bDestroySelf && timer <= 0) {
            timer += UnityEngine.Random.Range(.1f, .2f);
            singleList.Add(new Single(parent));
        }

        for (int i = 0; i < singleList.Count; i++) {
            if (singleList[i].Update()) {
                singleList.RemoveAt(i);
                i--;
            }
        }

        if (bDestroySelf) {
            // Being destroyed
            if (singleList.Count <= 0) {
                // Done, fully destroyed
                bIsFullyDestroyed = true;
            }
        }
    }

    public void DestroySelf() {
        bDestroySelf = true;

        FunctionUpdater.NewFunc(() => { 
            // Self updater, so when the emiter component doesn't exist, we can still clean off old single particles
            Update();

            return bIsFullyDestroyed;
        }, string.Empty);
    }

    public class Single {
        private Transform transform;
        private SpriteRenderer spriteRenderer;
        private Vector3 pos;
        private float timer;
        private int index;
        private float frameTimer;
        private float offsetX;
        private float offsetY;

        public Single(Transform parent) {
            GameObject gameObject = new GameObject();
            gameObject.transform.parent = parent;
            transform = gameObject.transform;
            spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = 20000;
            index = 0;
            spriteRenderer.sprite = spriteList[index];
            
            pos = new Vector3(UnityEngine.Random.Range(-1.5f, +1.5f), UnityEngine.Random.Range(0f, 1.5f));
            transform.localPosition = pos;
            offsetX = UnityEngine.Random.Range(0f, 10f);
            offsetY = UnityEngine.Random.Range(0f, 10f);
        }

        public bool Update() {
            float dt = Time.deltaTime;
            if (dt > .1f) {
                dt = .1f;
            }

            frameTimer += dt;
            // Frames advance every 0.06 s. The while loop catches up several frames after a long
            // step, and the 0.1 clamp on dt keeps that to at most two. When index wraps back to 0
            // the animation has played once, so with 10 sprites a puff lives 0.6 s.
            while (frameTimer >= 0.06f) {
                frameTimer -= 0.06f;
                index = (index + 1) % spriteList.Length;
                spriteRenderer.sprite = spriteList[index];
                if (index == 0) {
                    // Destroy self
                    DestroySelf();
                    return true;
                }
            }

            timer += dt;

            // The x velocity grows as (6·timer)² plus a random offset, and the y velocity starts
            // at 25 plus an offset and drops by 30 per second. A puff therefore rises, levels off
            // after about 0.83 to 1.17 s and drifts right ever faster; at timer 0.5 the velocity
            // is (9 + offsetX, 10 + offsetY).
            pos += new Vector3(timer * 6f * (timer * 6f) + offsetX, 25f + offsetY - timer * 30f) * dt;
            transform.localPosition = pos;

            return false;
        }

        private void DestroySelf() {
            UnityEngine.Object.Destroy(transform.gameObject);
        }
    }
}
