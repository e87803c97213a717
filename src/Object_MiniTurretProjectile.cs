/*
 * Fires a straight projectile from a mini turret, aimed at the target's current or predicted
 * position, that damages and stuns the player or damages the first opposing unit it reaches. Setup
 * fixes the heading once, places the shot 5 units from the turret and registers it; Update moves
 * it, expires it after 300 units and checks the player (enemy turrets only) and then opposing
 * units within 5 units. Damage comes from the turret's damageInfo, read at the moment of impact.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class Object_MiniTurretProjectile : MonoBehaviour, ICounterable, ITargetableObject {
	
	public static List<Object_MiniTurretProjectile> instanceList;
	
	
	public static void Init_Static() {
		instanceList = new List<Object_MiniTurretProjectile>();
	}
	
	
	
	private enum State {
		Flying,
		Countered,
	}
	
	
	
	private Vector3 aimVector;
	private Building_MiniTurret from;
	private ITargetable target;
	private float distanceTravelled;
	private State state;
	private float counteredTimer;
	private Vector3 counteredEuler;
	private Vector3 counteredScale;
	private float speed = 90f;
	
	
	
	public void Setup(Building_MiniTurret from, ITargetable target, bool leadTarget) {
		this.from = from;
		this.target = target;
		state = State.Flying;
		
		Vector3 aimVector;
		if (leadTarget) {
			float distanceToTarget = Vector3.Distance(target.GetPosition(), from.GetPosition());
			// Leading uses the full flight time: at distance 180 and speed 90 that is 2 seconds,
			// so a target whose move vector times move speed is (0, 15) is aimed 30 units above
			// its current position.
			float timeTakenToReachTarget = distanceToTarget / speed;
			Vector3 position = target.GetPosition() + target.GetMoveVector() * target.GetMoveSpeed() * timeTakenToReachTarget;
			aimVector = position - from.transform.position;
		} else {
			aimVector = target.GetPosition() - from.transform.position;
		}

		aimVector = aimVector.normalized;
		
		// Offsetting the start by 5 units along the heading keeps the shot from spawning on the
		// turret.
		transform.position = from.transform.position + aimVector * 5f;
		
		this.aimVector = aimVector;
		float angle = Mathf.Atan2(aimVector.y, aimVector.x) * Mathf.Rad2Deg;
		transform.localEulerAngles = new Vector3(0, 0, angle);
		
		transform.Find("Counterable").gameObject.SetActive(false);
		
		instanceList.Add(this);
		
		// Only enemy turrets' shots enter counterList, and each path that ends the flight removes
		// them again.
		if (from.IsEnemy()) {
			GameHandler.counterList.Add(this);
		}
	}
		
	
	void Update() {
		switch (state) {
		case State.Flying:
			float moveSpeed = speed * Time.deltaTime;
			transform.position += aimVector * moveSpeed;
	        distanceTravelled += moveSpeed;
	        
	        // 300 units at 90 units per second is about 3.3 seconds of flight.
	        if (distanceTravelled >= 300f) {
				DestroySelf();
				GameHandler.counterList.Remove(this);
	        } else {
		        if (from.IsEnemy()) {
					float distance = Vector3.Distance(transform.position, Player.instance.GetPosition());
					if (distance < 5f) {
						Player.instance.Damage(this, from.damageInfo);
						// Hitting the player also stuns, and ends the shot.
						Player.instance.GetStunned();
						DestroySelf();
						GameHandler.counterList.Remove(this);
						return;
					}
					
					transform.Find("Counterable").gameObject.SetActive(distance < GetMaxCounterDistance());
		        }
				
				// Enemy shots hit friendly units and friendly shots hit enemy units; the break
				// stops after the first unit within 5 units.
				List<Unit> unitList = from.IsEnemy() ? Unit.friendlyList : Unit.enemyList;
				
				foreach (ITargetable unit in unitList) {
					if (Vector3.Distance(transform.position, unit.GetPosition()) < 5f) {
						unit.Damage(this, from.damageInfo);
						DestroySelf();
						GameHandler.counterList.Remove(this);
						break;
					}
				}
	        }
			break;
		case State.Countered:
			// Countered shots drift back at 20 units per second, spin three turns per second,
			// shrink each frame by their current scale times the frame time, and are destroyed
			// after one second.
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
	
	public void GetCountered() {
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
		return 25;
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
	
	
	public static void Spawn(Building_MiniTurret from, ITargetable target, bool leadTarget) {
		Instantiate(GameHandler.pfObject_MiniTurretProjectile).GetComponent<Object_MiniTurretProjectile>().Setup(from, target, leadTarget);
	}

}
