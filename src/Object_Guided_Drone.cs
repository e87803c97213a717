/*
 * Flies a homing drone from a unit toward one target, re-aiming straight at it every frame. Setup
 * places it 5 units out from the unit, registers it in instanceList and, for enemy units, in
 * GameHandler.counterList. Update moves it, damages the player on contact when it came from an
 * enemy, and removes it after 500 units, when the target can no longer be targeted, or when its
 * path crosses a collider without a Building component. Countered drones reverse, spin and shrink
 * for one second before removal.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class Object_Guided_Drone : MonoBehaviour, ICounterable, ITargetableObject {
	
	public static List<Object_Guided_Drone> instanceList;
	
	
	public static void Init_Static() {
		instanceList = new List<Object_Guided_Drone>();
	}
	
	
	
	private enum State {
		Flying,
		Countered,
	}
	
	
	
	private Vector3 aimVector;
	private Unit from;
	private ITargetable target;
	private float distanceTravelled;
	private State state;
	private float counteredTimer;
	private Vector3 counteredEuler;
	private Vector3 counteredScale;
	private float speed = 80f;
	private Damage_Info damageInfo;
	
	
	public void Setup(Unit from, ITargetable target) {
		this.from = from;
		this.target = target;
		// Damage is fixed here rather than passed in, so every drone deals the same damage.
		damageInfo = new Damage_Info(10, 1, 1, 1, 1, 1);
		state = State.Flying;
		
		Vector3 aimVector = target.GetPosition() - from.transform.position;
		
		aimVector = aimVector.normalized;
		
		transform.position = from.transform.position + aimVector * 5f;
		
		this.aimVector = aimVector;
		float angle = Mathf.Atan2(aimVector.y, aimVector.x) * Mathf.Rad2Deg;
		transform.localEulerAngles = new Vector3(0, 0, angle);
		
		transform.Find("Counterable").gameObject.SetActive(false);
		
		instanceList.Add(this);
		
		if (from.IsEnemy()) {
			GameHandler.counterList.Add(this);
		}
	}
		
	
	void Update() {
		switch (state) {
		case State.Flying:
			float moveSpeed = speed * Time.deltaTime;
			// Recomputing the heading each frame makes the drone home with no turn limit.
			aimVector = target.GetPosition() - transform.position;
			aimVector = aimVector.normalized;
			transform.position += aimVector * moveSpeed;
	        distanceTravelled += moveSpeed;
	        float angle = Mathf.Atan2(aimVector.y, aimVector.x) * Mathf.Rad2Deg;
	        transform.localEulerAngles = new Vector3(0, 0, angle);
	        
	        // 500 units at 80 units per second is 6.25 seconds of flight.
	        if (distanceTravelled >= 500f || !target.CanBeTargeted()) {
				DestroySelf();
				GameHandler.counterList.Remove(this);
	        } else {
		        if (from.IsEnemy()) {
					float distance = Vector3.Distance (transform.position, Player.instance.GetPosition ());
					if (distance < 5f) {
						Player.instance.Damage(this, damageInfo);
						DestroySelf();
						GameHandler.counterList.Remove(this);
					}
					
					transform.Find("Counterable").gameObject.SetActive(distance < GetMaxCounterDistance());
		        }
	        }
	        
	        // No layer mask is given, so any 2D collider whose hit transform lacks a Building
	        // component ends the flight.
	        RaycastHit2D raycastHit2D = Physics2D.Raycast(GetPosition() - aimVector * moveSpeed, aimVector, moveSpeed);
	        if (raycastHit2D.collider != null && raycastHit2D.transform.GetComponent<Building>() == null) {
	        	DestroySelf();
				GameHandler.counterList.Remove(this);
			}
			break;
		case State.Countered:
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
	/// In Countered state Update no longer re-aims, so the reversed heading holds and the drone
	/// drifts back the way it came.
	/// </summary>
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
		return 50;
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
	
	
	public static void Spawn(Unit from, ITargetable target) {
		Instantiate(GameHandler.pfObject_Guided_Drone).GetComponent<Object_Guided_Drone>().Setup(from, target);
	}

}
