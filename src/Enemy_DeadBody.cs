/*
 * Plays a short corpse fling. The body is pushed away from the player or in a random direction,
 * spins with decaying speed, speeds up each frame and sheds blood every 0.01 s. It then swells and
 * shrinks, fades, and deactivates itself after 0.6 s. SetLevel and useRandomDir must be set before
 * Start, which reads both.
 */
using UnityEngine;
using myNameSpace;


public class Enemy_DeadBody : MonoBehaviour {

    private UnitAnimation_Base unitAnimation;
    private UnitSkeleton unitSkeleton;
    private int level;

    /// <summary>
    /// These starting values are random for each instance, set in Awake.
    /// </summary>
    private float vSpeed;
    private float hSpeed;
    private Vector3 euler;
    private float eulerSpeed;
    private Vector3 moveDir;
    private float moveDirSpeed;
    private Vector3 scale;
    private int scaleState;

    private float timer;
    private Material bodyMaterial;
    private Color color = new Color(1f, .7f, .7f, 1f);
    private float colorA = 1f;

    private float bloodTimer;
    public bool useRandomDir;

    private void Awake() {
        vSpeed = UnityEngine.Random.Range(40f, 60f);
        hSpeed = UnityEngine.Random.Range(20f, 40f);
        eulerSpeed = UnityEngine.Random.Range(6f, 10f);
        unitAnimation = transform.GetComponent<UnitAnimation_Base>();
        unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
    }

    public void SetLevel(int level) {
        this.level = level;
    }

    private void Start() {
        unitSkeleton.Init(new Sprite_Tiles(level), 1);
        unitAnimation.PlayAnimForced(UnitAnimType.Minion_Victory, new Vector3(0, -1));


        Vector3 bodyPosition = transform.position;
        bodyPosition.z = 0;
        Vector3 newDir = (bodyPosition - Player.instance.GetPosition());
        newDir.Normalize();
        if (useRandomDir) {
            newDir = MyUtils.GetRandomDir();
        }
        // Up to 0.4 of jitter per axis bends the path, and comparing the angles before and after
        // the jitter picks the spin direction.
        moveDir = newDir; 
        moveDir.x += Random.Range(-0.4f, 0.4f);
        moveDir.y += Random.Range(-0.4f, 0.4f);
        float moveDirAngle = MyUtils.GetAngleFromVector(newDir);
        float moveDirAngle_Rnd = MyUtils.GetAngleFromVector(moveDir);

        if (moveDirAngle < moveDirAngle_Rnd) {
            eulerSpeed *= -1;
        }


        bodyMaterial = transform.Find("Body").GetComponent<MeshRenderer>().material;
        moveDirSpeed = 700;

        scale = new Vector3(1, 1);
        scaleState = 0;
        FunctionTimer.NewTimer(delegate () {
            scaleState = 1;
        }, .4f);



        timer = .6f;
    }


    

    private void Update() {
        bloodTimer -= Time.deltaTime;
        if(bloodTimer <= 0) {
            Blood_Handler.SpawnBlood(6, transform.position, -moveDir);
            bloodTimer = .01f;
        }

        euler.z += 360 * eulerSpeed * Time.deltaTime;
        // Spin loses 4 times its value per second while movement speed gains 2 times its value per
        // second, so the body turns less as it accelerates away.
        eulerSpeed -= eulerSpeed * 4 * Time.deltaTime;
        transform.localEulerAngles = euler;


        
        transform.position += moveDir * moveDirSpeed * Time.deltaTime;
        moveDirSpeed += moveDirSpeed * 2 * Time.deltaTime;

        // Growth at 20 per second takes the scale from 1 to its cap of 7 in 0.3 s. After the 0.4 s
        // timer it shrinks by 0.5 per second, so at removal it is still about 6.9.
        switch (scaleState) {
            default:
            case 0:
                scale += new Vector3(1, 1) * 20 * Time.deltaTime;
                if(scale.x > 7) {
                    scale.x = 7;
                    scale.y = 7;
                }
                break;
            case 1:
                scale -= new Vector3(1, 1) * 0.5f * Time.deltaTime;
                if (scale.x < 1) {
                    scale.x = 1;
                    scale.y = 1;
                }
                break;
        }
        transform.localScale = scale;



        // Alpha falls 0.6 per second, so it is about 0.64 when the 0.6 s timer ends the effect.
        colorA -= .6f * Time.deltaTime;
        color.a = colorA;
        bodyMaterial.color = color;

        timer -= Time.deltaTime;
        if(timer <= 0) {
            DestroySelf();
        }
    }

    /// <summary>
    /// Deactivates the object and destroys only this component, not the GameObject.
    /// </summary>
    private void DestroySelf() {
        gameObject.SetActive(false);
        Destroy(this);
    }
}
