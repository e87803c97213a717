/*
 * Fires a straight-flying arrow from one targetable to another, with an aim that can lead a moving
 * target and, at level 2, slowly steers toward it. Spawn instantiates the prefab and calls Setup,
 * which picks speed and aim, places the arrow and registers it in instanceList and, for enemy
 * shooters, in GameHandler.counterList. Each frame Update moves the arrow and checks hits in a
 * fixed order: player (enemy shots only), opposing units, heroes, buildings, then a raycast
 * against obstacles and shields. A shield hit calls GetCountered, after which the arrow reverses,
 * spins, shrinks and removes itself after one second.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class Object_Arrow : MonoBehaviour, ICounterable, ITargetableObject {
	
	/// <summary>
	/// Live arrows; Init_Static must run before any Setup, since Setup adds to this list and
	/// DestroySelf removes from it.
	/// </summary>
	public static List<Object_Arrow> instanceList;
	
	
	public static void Init_Static() {
		instanceList = new List<Object_Arrow>();
	}
	
	
	
	private enum State {
		Flying,
		Countered,
	}
    
	
	
	
	private Vector3 aimVector;
	private ITargetable from;
	private ITargetable target;
	public Damage_Info damageInfo;
	private float distanceTravelled;
	private State state;
	private float counteredTimer;
	private Vector3 counteredEuler;
	private Vector3 counteredScale;
	private float speed = 120f;
	private int level;
	
			
	public void Setup(ITargetable from, ITargetable target, int level, Damage_Info damageInfo) {
		this.from = from;
		this.target = target;
		this.level = level;
		this.damageInfo = damageInfo;
		state = State.Flying;

		Vector3 aimVector;

		// Any level other than 1 or 2 falls into case 0 and aims straight at the target's current
		// position.
		switch (level) {
			default:
			case 0: // No prediction
				speed = 120f;
				aimVector = target.GetPosition() - from.GetPosition();
				break;
			case 1:
				speed = 125f;
				float distanceToTarget = Vector3.Distance(target.GetPosition(), from.GetPosition());
				// Flight time is halved, so the lead covers only half the real travel time: at
				// distance 250 and speed 125 this gives 1 second, so a target whose move vector
				// times move speed is (20, 0) is aimed 20 units ahead in x.
				float timeTakenToReachTarget = distanceToTarget / speed / 2f;
				Vector3 position = target.GetPosition() + target.GetMoveVector() * target.GetMoveSpeed() * timeTakenToReachTarget;
				aimVector = position - from.GetPosition();
				break;
			case 2:
				speed = 130f;
				distanceToTarget = Vector3.Distance(target.GetPosition(), from.GetPosition());
				timeTakenToReachTarget = distanceToTarget / speed / 2f;
				position = target.GetPosition() + target.GetMoveVector() * target.GetMoveSpeed() * timeTakenToReachTarget;
				aimVector = position - from.GetPosition();
				break;
		}
		
		// Buildings ignore the level aim and get a random spread of up to 7 units on x and y
		// around their position.
		if (target is Building) {
			aimVector = target.GetPosition() + new Vector3(Random.Range(-7f, 7f), Random.Range(-7f, 7f)) - from.GetPosition();
		}
		
		aimVector = aimVector.normalized;
		
		transform.position = from.GetPosition() + aimVector * 5f;
		
		this.aimVector = aimVector;
		float angle = Mathf.Atan2(aimVector.y, aimVector.x) * Mathf.Rad2Deg;
		transform.localEulerAngles = new Vector3(0, 0, angle);
		
		transform.Find("Counterable").gameObject.SetActive(false);
		
		instanceList.Add(this);
		
		// Only arrows from enemy shooters become counterable entries; every path below that ends
		// the flight removes the arrow from counterList again.
		if (from.IsEnemy()) {
			GameHandler.counterList.Add(this);
		}
	}
	
	public ITargetable GetFrom() {
		return from;
	}
	
	public void ChangeLayerToEffectsCamera(bool set) {
		transform.Find("Sprite").gameObject.layer = set ? 13 : 0;
	}
	
	void OnTriggerEnter2D(Collider2D other) {
		if (other.transform.parent != null) {
			if (other.transform.parent.GetComponent<Combo_Shield>() != null) {
				Combo_Shield shield = other.transform.parent.GetComponent<Combo_Shield>();
				Debug.Log("Hit Shield!");
			}
		}
	}
		
	
	void Update() {
		switch (state) {
		case State.Flying:
			if (target != null) {
				if (!target.IsDead()) {
					// Level 2 turns the heading toward the target by 0.7 per second along the
					// difference of the two unit vectors, then renormalizes, so it curves
					// gradually rather than snapping on target.
					if (level == 2) {
						Vector3 perfectAim = (target.GetPosition() - transform.position).normalized;
						aimVector += (perfectAim - aimVector).normalized * Time.deltaTime * 0.7f;
						aimVector = aimVector.normalized;
						float angle = Mathf.Atan2(aimVector.y, aimVector.x) * Mathf.Rad2Deg;
						transform.localEulerAngles = new Vector3(0, 0, angle);
					}
				}
			}
			
	        float moveSpeed = speed * Time.deltaTime;
	        transform.position += aimVector * moveSpeed;
	        distanceTravelled += moveSpeed;
	        
	        // Arrows expire after 300 units of travel, which at speed 120 is 2.5 seconds.
	        if (distanceTravelled >= 300f) {
				DestroySelf();
				GameHandler.counterList.Remove(this);
	        } else {
		        if (from.IsEnemy()) {
					if (Player.instance.CanBeTargeted()) {
						float distance = Vector3.Distance(transform.position, Player.instance.GetPosition());

						// Hitting the player ends the shot: nothing else is hit or deflects it.
						if (distance < 5f) {
							Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
				        	Player.instance.Damage(this, damageInfo);
							DestroySelf();
							GameHandler.counterList.Remove(this);
							return;
						}
						
						// Shows the Counterable marker only while the arrow is within
						// GetMaxCounterDistance (40 units) of the player.
						transform.Find("Counterable").gameObject.SetActive(distance < GetMaxCounterDistance());
					}
		        } 

				// Hits only the opposing side's units; the first unit within 5 units takes the
				// damage, and the shot ends there.
				List<Unit> unitList = from.IsEnemy() ? Unit.friendlyList : Unit.enemyList;

				foreach (ITargetable unit in unitList) {
					if (Vector3.Distance(transform.position, unit.GetPosition()) < 5f) {
						Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
						unit.Damage(this, damageInfo);
						DestroySelf();
						GameHandler.counterList.Remove(this);
						return;
					}
				}

				foreach (Hero hero in Hero.instanceList) {
					if (!hero.CanBeTargeted()) continue;
					if (hero.IsEnemy() == from.IsEnemy()) continue;

					if (Vector3.Distance(transform.position, hero.GetPosition()) < 5f) {
						Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
						hero.Damage(this, 1);
						DestroySelf();
						GameHandler.counterList.Remove(this);
						return;
					}
				}

				List<Building> buildingList = Building.instanceList;
				foreach (Building building in buildingList) {
					if (building.IsNeutral()) continue;
					if (building.IsDead()) continue;
					if (building.IsEnemy() == from.IsEnemy()) continue;

					// Buildings use a 10-unit hit radius, twice the 5 used for the player, units
					// and heroes; neutral, dead and same-side buildings are skipped.
					if (Vector3.Distance(transform.position, building.GetPosition()) < 10f) {
						Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
						building.Damage(this, damageInfo);
						DestroySelf();
						GameHandler.counterList.Remove(this);
						return;
					}
				}
	        }
	        
	        // The ray starts at the position before this frame's step and spans exactly that step,
	        // so obstacles crossed between frames are still caught; obstacles carrying a Building
	        // component don't stop the arrow.
	        RaycastHit2D raycastHit2D = Physics2D.Raycast(GetPosition() - aimVector * moveSpeed, aimVector, moveSpeed, GameHandler.layerMaskObstacles);
	        if (raycastHit2D.collider != null && raycastHit2D.transform.GetComponent<Building>() == null) {
				Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
	        	DestroySelf();
				GameHandler.counterList.Remove(this);
			} else {

				// Only when no obstacle was hit is the objects layer tested, where a collider
				// whose parent has a Combo_Shield deflects the arrow.
				raycastHit2D = Physics2D.Raycast(GetPosition() - aimVector * moveSpeed, aimVector, moveSpeed, GameHandler.layerMaskObjects);
				if (raycastHit2D.collider != null) {
					if (raycastHit2D.transform.parent != null) {
						Combo_Shield shield = raycastHit2D.transform.parent.GetComponent<Combo_Shield>();
						if (shield != null) {
							GetCountered();
						}
					}
				}
			}
			break;
		case State.Countered:
			// Countered arrows drift along the reversed heading at 20 units per second, spin 1080
			// degrees (three turns) per second and shrink each frame by their current scale times
			// the frame time, until the timer reaches 1 second.
			transform.position += aimVector * 20f * Time.deltaTime;
			
			counteredEuler.z += 1080f * Time.deltaTime;
			transform.localEulerAngles = counteredEuler;
			
			counteredScale -= counteredScale * Time.deltaTime;
			transform.localScale = counteredScale;
			
			counteredTimer += Time.deltaTime;
			if (counteredTimer >= 1f) {
				DestroySelf();
			}
			break;
		}
	}
	
	void DestroySelf() {
		instanceList.Remove(this);
		Destroy(gameObject);
	}
	
	
	public bool IsDead() {
		return false;
	}	
	
	public bool CanBeCountered() {
		return state != State.Countered;
	}
	
	/// <summary>
	/// Stores the current rotation and scale as the start of the countered animation and leaves
	/// counterList, so CanBeCountered and the list both stop offering it again.
	/// </summary>
	public void GetCountered() {
		Sound_Manager.PlaySound(Sound.Arrow_Deflect, GetPosition());
		state = State.Countered;
		aimVector *= -1;
		counteredEuler = transform.localEulerAngles;
		counteredScale = transform.localScale;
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
		return 20;
	}

	public bool IsEnemy() {
		return from.IsEnemy();
	}
	
	public bool IsFromEnemy() {
		return from.IsEnemy();
	}
	
	public bool IsFromPlayer() {
		return false;
	}
	
	
	public static Object_Arrow Spawn(ITargetable from, ITargetable target, int level, Damage_Info damageInfo) {
		Transform arrow = Instantiate(GameHandler.pfObject_Arrow).transform;
		arrow.GetComponent<Object_Arrow>().Setup(from, target, level, damageInfo);
		return arrow.GetComponent<Object_Arrow>();
	}

}
