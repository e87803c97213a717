/*
 * Bursts 20 debris sprites out from a point, each sliding along a jittered direction while it
 * slows, spins and shrinks. Spawn makes a holder object at the position and builds the emitter.
 * The constructor creates the pieces as children of that holder and then calls DestroySelf at
 * once. That call registers a FunctionUpdater callback which runs Update and returns
 * bIsFullyDestroyed, so the emitter keeps running with no outside reference. Each piece reports
 * true after two seconds and is dropped from the list, and the holder is destroyed once the list
 * is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Emiter_DebrisFlying {

    /// <summary>
    /// Loaded from the DebrisSmall resources folder by the first emitter and shared by every piece
    /// after that; each piece picks one sprite at random, so the folder must hold at least one.
    /// </summary>
    private static Sprite[] spriteList;

    public class Single {

        private Transform transform;
        private SpriteRenderer spriteRenderer;
        private Vector3 pos;

        private Vector3 dir;
        private Vector3 eulerAngles;
        private float scale;
        private Vector3 localScale;
        private float speed;
        private float timer;
        private float offsetX;
        private float offsetY;

        public Single(Transform parent, Vector3 dir) {
            // The int overload of Random.Range excludes its max, so the heading is turned by a
            // whole value from -30 to 29.
            this.dir = MyUtils.ApplyRotationToVector(dir, UnityEngine.Random.Range(-30, +30));
            GameObject gameObject = new GameObject();
            gameObject.transform.parent = parent;
            transform = gameObject.transform;
            spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = 20000;
            spriteRenderer.sprite = spriteList[UnityEngine.Random.Range(0, spriteList.Length)];
            
            pos = new Vector3(UnityEngine.Random.Range(-10, +10f), UnityEngine.Random.Range(-10f, +10f));
            transform.localPosition = pos;
            offsetX = UnityEngine.Random.Range(0f, 10f);
            offsetY = UnityEngine.Random.Range(0f, 10f);
            speed = UnityEngine.Random.Range(150f, +300f);
            scale = UnityEngine.Random.Range(0.5f, +1.6f);
            localScale = new Vector3(scale, scale);
            eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
            transform.localScale = localScale;
            transform.localEulerAngles = eulerAngles;
        }

        public bool Update() {
            timer += Time.deltaTime;
            pos += dir * speed * Time.deltaTime;
            // Speed loses three times itself per second: at 300 with a 0.016 s frame it drops by
            // 14.4 to 285.6, roughly halving every 0.23 s. The spin below is tied to speed, so
            // pieces stop turning as they stop moving.
            speed -= speed * 3f * Time.deltaTime;
            eulerAngles.z += speed* 10f * Time.deltaTime;
            // Shrinking starts only once speed reaches 150, at 2 units per second, so a piece at
            // scale 1.6 needs 0.8 s to vanish; scale is clamped at 0 rather than going negative.
            if (speed <= 150) {
                localScale.x -= 2f * Time.deltaTime;
                localScale.y -= 2f * Time.deltaTime;
                if (localScale.x <= 0) {
                    localScale.x = 0;
                    localScale.y = 0;
                }
            }

            transform.localPosition = pos;
            transform.localEulerAngles = eulerAngles;
            transform.localScale = localScale;

            // Lifetime is fixed at two seconds whatever the speed or scale.
            if (timer >= 2f) {
                // Destroy self
                DestroySelf();
                return true;
            } else {
                return false;
            }
        }

        private void DestroySelf() {
            UnityEngine.Object.Destroy(transform.gameObject);
        }
    }



    private Transform parent;
    private SpriteRenderer spriteRenderer;

    private List<Single> singleList;
    private float timer;
    private Vector3 dir;
    private bool bDestroySelf;
    private bool bIsFullyDestroyed;

    public Emiter_DebrisFlying(Transform parent, Vector3 dir) {
        if (spriteList == null) {
            spriteList = Resources.LoadAll<Sprite>("DebrisSmall");
        }

        this.parent = parent;
        this.dir = dir;
        singleList = new List<Single>();
        
        for (int i = 0; i < 20; i++) {
            singleList.Add(new Single(parent, dir));
        }
        // Called here so the self-updating callback starts right away; from now on only Update
        // moves or removes the pieces.
        DestroySelf();
    }

    public static void Spawn(Vector3 position, Vector3 dir) {
        // Static call to create a new Emiter_DebrisFlying
        GameObject gameObject = new GameObject();
        gameObject.transform.position = position;
        // The holder object is destroyed with the last piece.
        gameObject.transform.localScale = Vector3.one;
        // The instance isn't stored here; the closure registered in DestroySelf keeps it
        // reachable.
        new Emiter_DebrisFlying(gameObject.transform, dir);
    }

    public void Update() {
        // The i-- after RemoveAt keeps the loop from skipping the piece that moves into the freed
        // slot.
        for (int i = 0; i < singleList.Count; i++) {
            if (singleList[i].Update()) {
                singleList.RemoveAt(i);
                i--;
            }
        }

        if (bDestroySelf) {
            // Being destroyed
            if (singleList.Count <= 0) {
                // Done, fully destroyed, with the holder object
                bIsFullyDestroyed = true;
                // Reached only after DestroySelf has set the flag, which the constructor always
                // does, so the holder from Spawn lasts about two seconds.
                UnityEngine.Object.Destroy(parent.gameObject);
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
}
