/*
 * Moves a bolt in a straight line that damages up to maximumTargets units of one team, each at
 * most once, slowing and shrinking toward the end of its range. Spawn instantiates the prefab and
 * calls Setup, which registers it in instanceList and, when damageTeamIsEnemy is false, in
 * GameHandler.counterList. Update advances it, hits at most one new target per frame and destroys
 * it on reaching its range or its target count. Once countered it is destroyed on its next Update.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class Object_Bolt : MonoBehaviour, ICounterable, ITargetableObject {
	
	public static List<Object_Bolt> instanceList;
	
	
	public static void Init_Static() {
		instanceList = new List<Object_Bolt>();
	}

	private enum State {
		Idle,
		Countered,
	}

    private ITargetable from;
	private bool damageTeamIsEnemy;
	private Damage_Info damageInfo;
	private float distanceTravelled;
	private float maxDistance;
	private List<ITargetable> targetsHitList;
	
	private int maximumTargets;
	private float size;
	private State state;
	private Vector3 dir;
	private float speed;
	private float maxSpeed;
	private float boltSize;
	private Vector3 scale;


	private void Awake() {
		state = State.Idle;
	}

	public void Setup(ITargetable from, Damage_Info damageInfo, bool damageTeamIsEnemy, Vector3 position, Vector3 dir, float range, float size, int maximumTargets) {
		instanceList.Add(this);
		
		this.from = from;
		this.damageInfo = damageInfo;
		this.damageTeamIsEnemy = damageTeamIsEnemy;
		state = State.Idle;
		
		transform.position = position;
		this.dir = dir;
		float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
		transform.localEulerAngles = new Vector3(0, 0, angle);
		
		boltSize = 1f * size;
		scale = new Vector3(boltSize, boltSize);
		transform.localScale = scale;

		this.size = size;
		distanceTravelled = 0;
		targetsHitList = new List<ITargetable>();
		maxDistance = range;
		// Speed and hit radius scale with size: size 1 gives 100 units per second and a 10-unit
		// hit radius.
		maxSpeed = 100f * size;
		speed = maxSpeed;
		this.maximumTargets = maximumTargets;

		if (!damageTeamIsEnemy) {
			GameHandler.counterList.Add(this);
		} else {
			// Bolts with damageTeamIsEnemy true are tinted instead of being added to counterList.
			transform.Find("Sprite").GetComponent<SpriteRenderer>().color = new Color(.7f, 1f, .7f);
		}
		transform.Find("Counterable").gameObject.SetActive(false);
	}
	
	public ITargetable GetFrom() {
		return from;
	}
	
	public Damage_Info GetDamageInfo() {
		return damageInfo;
	}
		
	
	void Update() {
		switch (state) {
		case State.Idle:
			transform.position += dir * speed * Time.deltaTime;
			distanceTravelled += speed * Time.deltaTime;

			float p = distanceTravelled / maxDistance;

			// In the last 10% of range the scale falls linearly to zero: at p = 0.95 it is half of
			// boltSize.
			if (p >= .9f) {
				scale.x = boltSize - ((boltSize * (p - .9f)) / 0.1f);
				scale.y = boltSize - ((boltSize * (p - .9f)) / 0.1f);
				transform.localScale = scale;
			}

			// After 70% of range speed drops linearly to 5% of maxSpeed: at p = 0.85 it is 0.525
			// times maxSpeed.
			if (p >= .7f) {
				speed = maxSpeed - ((p - .7f) / 0.3f) * (maxSpeed * .95f);
			} else {
				speed = maxSpeed;
			}

			if (!damageTeamIsEnemy) {
				float dist = Vector3.Distance(transform.position, Player.instance.GetPosition());
				if (dist < GetMaxCounterDistance()) {
					transform.Find("Counterable").gameObject.SetActive(true);
				} else {
					transform.Find("Counterable").gameObject.SetActive(false);
				}
			} 

			
			List<ITargetable> hitTargets = Unit.GetUnitsInsideAoeArea(transform.position, 10f * size, damageTeamIsEnemy);
			// The break limits damage to one new target per frame, so a cluster is hit over
			// several frames; targetsHitList stops the same target being hit twice.
			foreach (ITargetable target in hitTargets) {
				if (targetsHitList.IndexOf(target) != -1) {
					// Already hit this target
				} else {
					target.Damage(this, damageInfo);
					targetsHitList.Add(target);
					break;
				}
			}
			
			if (distanceTravelled >= maxDistance) {
				DestroySelf();
			} else if (targetsHitList.Count >= maximumTargets) {
				DestroySelf();
			}
			break;
		// Countered bolts have no animation; they are removed on the next frame.
		case State.Countered:
			DestroySelf();
			break;
		}
	}
	
	/// <summary>
	/// Removal from counterList happens here, so every path that destroys the bolt also drops it
	/// from the counter targets.
	/// </summary>
	void DestroySelf() {
		instanceList.Remove(this);
		Destroy(gameObject);
		GameHandler.counterList.Remove(this);
	}
	
	
	public bool IsDead() {
		return false;
	}
	
	public bool CanBeCountered() {
		return state != State.Countered;
	}
	
	public void GetCountered() {
		state = State.Countered;
		GameHandler.counterList.Remove(this);
		transform.Find("Counterable").gameObject.SetActive(false);
	}

	public Vector3 GetPosition() {
		return transform.position;
	}
	
	public float GetMaxCounterDistance() {
		return 40f;
	}
	
	public int GetCounterPriority() {
		return 15;
	}

	public bool IsEnemy() {
		return from.IsEnemy();
	}
	
	public bool IsFromEnemy() {
		return IsEnemy();
	}
	
	public bool IsFromPlayer() {
		return false;
	}
	
	
	public static Object_Bolt Spawn(ITargetable from, Damage_Info damageInfo, bool damageTeamIsEnemy, Vector3 position, Vector3 dir, float range, float size, int maximumTargets) {
		Transform bolt = Instantiate(SpriteHolder.instance.t_pfObject_Bolt).transform;
		bolt.GetComponent<Object_Bolt>().Setup(from, damageInfo, damageTeamIsEnemy, position, dir, range, size, maximumTargets);
		return bolt.GetComponent<Object_Bolt>();
	}
}
