using System;
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// A point on the battle map held by one side. A side takes it by standing in it for CAPTURE_TIME
/// while no one of the holding side does; a point linked to others can only be taken once those have
/// fallen to the taker.
/// </summary>
public class CapturePoint {

	/// <summary>
	/// A capture point of a battle map, read from its prefab by OvermapNode.SetupNodeMap.
	/// </summary>
	[Serializable]
	public class Info {
		public string name;
		public Vector3 position;
		// Held by the attackers at the start, else by the defenders.
		public bool attackerOwned;
		// Names of the points that must be taken first.
		public List<string> linkList;

		public Info(string name, Vector3 position, bool attackerOwned, List<string> linkList) {
			this.name = name;
			this.position = position;
			this.attackerOwned = attackerOwned;
			this.linkList = linkList;
		}
	}

	private const float RADIUS = 50f;
	private const float CAPTURE_TIME = 4f;

	public static List<CapturePoint> instanceList;

	public static void Init_Static() {
		instanceList = new List<CapturePoint>();
	}

	/// <summary>
	/// Resolves each point's link names, once every point of the map exists.
	/// </summary>
	public static void SetupLinks() {
		foreach (CapturePoint capturePoint in instanceList) {
			capturePoint.linkedList = new List<CapturePoint>();
			foreach (string linkName in capturePoint.info.linkList) {
				capturePoint.linkedList.Add(instanceList.Find(other => other.info.name == linkName));
			}
		}
	}

	public static void Static_Update() {
		if (GameHandler.IsMapOver()) return;
		foreach (CapturePoint capturePoint in instanceList) {
			capturePoint.Update();
		}
	}

	public Vector3 pos;

	private Info info;
	private bool isEnemy;
	private List<CapturePoint> linkedList;
	// 0 to 1, how far the other side has come taking it.
	private float captureProgress;

	public CapturePoint(Info info, bool playerIsAttacking) {
		this.info = info;
		pos = info.position;
		isEnemy = info.attackerOwned ? !playerIsAttacking : playerIsAttacking;
		linkedList = new List<CapturePoint>();
		instanceList.Add(this);
	}

	private void Update() {
		bool ownerPresent = IsSidePresent(isEnemy);
		bool takerPresent = IsSidePresent(!isEnemy) && !IsLocked();
		if (takerPresent && !ownerPresent) {
			captureProgress += Time.deltaTime / CAPTURE_TIME;
			if (captureProgress >= 1f) {
				captureProgress = 0f;
				isEnemy = !isEnemy;
				Debug.Log("Capture point " + info.name + " taken by " + (isEnemy ? "enemies" : "friendlies"));
				Event_Speaker.Broadcast(Event_Trigger.CapturePointTaken, this);
			}
		} else if (!takerPresent) {
			captureProgress = Mathf.Max(0f, captureProgress - Time.deltaTime / CAPTURE_TIME);
		}
	}

	/// <summary>
	/// While a linked point is still held by this point's holder, the other side cannot take it.
	/// </summary>
	private bool IsLocked() {
		foreach (CapturePoint linked in linkedList) {
			if (linked.isEnemy == isEnemy) return true;
		}
		return false;
	}

	/// <summary>
	/// A living unit or knight of the side (or the player, for the friendly side) within RADIUS.
	/// </summary>
	private bool IsSidePresent(bool sideIsEnemy) {
		foreach (Unit unit in GameHandler.GetAliveUnitList(sideIsEnemy)) {
			if (!unit.IsDead() && Vector3.Distance(pos, unit.GetPosition()) < RADIUS) return true;
		}
		foreach (Hero hero in Hero.instanceList) {
			if (hero.IsEnemy() == sideIsEnemy && !hero.IsDead() && Vector3.Distance(pos, hero.GetPosition()) < RADIUS) return true;
		}
		if (!sideIsEnemy && !Player.instance.IsDead() && Vector3.Distance(pos, Player.instance.GetPosition()) < RADIUS) return true;
		return false;
	}

	public bool IsEnemy() {
		return isEnemy;
	}

	/// <summary>
	/// True while the other side is taking it.
	/// </summary>
	public bool NeedsDefending() {
		return captureProgress > 0f;
	}

	/// <summary>
	/// Can the side take it now (not held by it and not locked by a linked point)?
	/// </summary>
	public bool CanBeTakenBy(bool sideIsEnemy) {
		return isEnemy != sideIsEnemy && !IsLocked();
	}
}
