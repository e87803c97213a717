/*
 * Runs the single bolt combo: the constructor reads tuning from the combo effects, spawns the
 * sprite ahead of the player and ends any bolt already out, then Update_Static advances it each
 * frame. The bolt slows and shrinks near full range, damages units and enemy buildings in its
 * radius, and ends on a building hit, full range or the target cap.
 */
using System.Collections.Generic;
using UnityEngine;

public class Combo_Bolt {

    public static Combo_Bolt instance;

    float[] effects;        // from comboInfo

    Transform transform;
    Vector3 dir;
    float speed;

    float maxDistance;
    float distanceTravelled;

    int targetsHit;
    int maxTargetsHit;

    Vector3 scale;
    float boltSize;
    float maxSpeed;

    int buildingDamage;
    Damage_Info damageInfo;


    public Combo_Bolt(Vector3 dir) {

        // Ending the old bolt also records its ComboOver stat before this one takes the static
        // slot.
        if (instance != null) {
            instance.DestroySelf();
        }
        instance = this;

        // A zero direction would normalize to zero and leave the bolt standing still, so it falls
        // back to +x.
        if (dir == Vector3.zero) {
            dir.x = 1f;
        }
        this.dir = dir.normalized;

        effects = GameState.comboInfo.GetEffect(Player.Combo.Bolt) as float[];

        // Effect slots are 0 range, 1 size, 2 target cap and 3 building damage; only the building
        // entry of damageInfo comes from them, the rest stay 1.
        maxDistance = effects[0];
        boltSize = effects[1];
        maxTargetsHit = (int) effects[2];
        buildingDamage = (int) effects[3];
        damageInfo = new Damage_Info(1, 1, 1, 1, 1, buildingDamage);

        targetsHit = 0;
        // Speed scales with size, e.g. size 1.5 gives 300 units per second.
        maxSpeed = 200f * boltSize;
        speed = maxSpeed;
        distanceTravelled = 0f;

        transform = GameObject.Instantiate(SpriteHolder.instance.t_pfCombo_Bolt).transform;
        transform.position = Player.instance.GetPosition() + this.dir * 10f;

        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        transform.localEulerAngles = new Vector3(0f, 0f, angle);
        scale = new Vector3(1f, 1f) * boltSize;
        transform.localScale = scale;
    }

    public static bool IsActive() {
        return instance != null;
    }

    void Update() {

        transform.position += dir * speed * Time.deltaTime;
        distanceTravelled += speed * Time.deltaTime;

        float distanceTravelled01 = distanceTravelled / maxDistance;

        // begin fade
        if (distanceTravelled01 >= 0.9f) {
            // Over the last 10% of range the scale shrinks linearly to zero, e.g. at 95% it is
            // half of boltSize.
            scale.x = boltSize - boltSize * ((distanceTravelled01 - 0.9f) / 0.1f);
            scale.y = boltSize - boltSize * ((distanceTravelled01 - 0.9f) / 0.1f);
            transform.localScale = scale;
        }

        // begin speed reduction
        if (distanceTravelled01 >= 0.7f) {
            // Past 70% of range speed drops linearly to 5% of maxSpeed at full range; at 85% it is
            // maxSpeed minus half of 95%, i.e. 52.5% of maxSpeed.
            speed = maxSpeed - (((distanceTravelled01 - 0.7f) / 0.3f) * (maxSpeed * 0.95f));
        } else {
            speed = maxSpeed;
        }

        // hit targets
        List<ITargetable> unitList = Unit.GetUnitsInsideAoeArea(transform.position, 10f + 10f * boltSize, true);
        foreach (ITargetable unit in unitList) {
            if (unit.IsDead()) continue;

            targetsHit++;
            // Damage is applied once per health button, or five times when the unit has no list.
            int damageTimesMax = 5;
            List<Player.GamepadButton> list = unit.GetHealthButtonList();
            if (list != null) {
                damageTimesMax = list.Count;
            }
            for (int i = 0; i < damageTimesMax; i++) {
                unit.Damage(Player.GamepadButton.All);
            }
            if (unit.IsDead()) {
                GameState_Stats.AddStats(GameState_Stats.Type.ComboKills);
            }
        }
        
        // hit enemy buildings :D
        bool hitEnemyBuilding = false;
        List<Building> buildingList = Building.instanceList;
        // Only the first living enemy building in range is hit, once, and the bolt then ends this
        // frame.
        foreach (Building single in buildingList) {
            if (single.IsNeutral()) continue;
            if (single.IsDead()) continue;
            if (!single.IsEnemy()) continue;
            if (Vector3.Distance(transform.position, single.GetPosition()) < 10f + 10f * boltSize) {
                single.Damage(Player.instance, damageInfo);
                hitEnemyBuilding = true;
                break;
            }
        }

        if (hitEnemyBuilding || distanceTravelled >= maxDistance) {
            DestroySelf();
        } else if (targetsHit >= maxTargetsHit) {
            DestroySelf();
        }

    }

    void DestroySelf() {
        GameObject.Destroy(transform.gameObject);
        instance = null;
        GameState_Stats.ComboOver();
    }


    // static

    public static void Init_Static() {
        instance = null;
    }

    public static void Update_Static() {
        if (instance != null) instance.Update();
    }

}
