using UnityEngine;
using myNameSpace;

/// <summary>
/// Plays timed animations on the unit's body (child "Body" with a UnitSkeleton). Looping animations
/// run until replaced; one-shot animations fire their trigger frames (hit, release, ...) and then
/// complete once. Playing another animation drops the pending frames of the old one.
/// </summary>
public class UnitAnimation_Base : MonoBehaviour {

	/// <summary>
	/// Frame count, seconds per frame at speed 1, looping, and the frames that trigger an event.
	/// </summary>
	private class AnimInfo {
		public int frameCount;
		public float frameTime;
		public bool loop;
		public int[] triggerFrames;

		public AnimInfo(int frameCount, float frameTime, bool loop, params int[] triggerFrames) {
			this.frameCount = frameCount;
			this.frameTime = frameTime;
			this.loop = loop;
			this.triggerFrames = triggerFrames;
		}
	}

	private static AnimInfo GetAnimInfo(UnitAnimType unitAnimType) {
		switch (unitAnimType) {
		default:
		case UnitAnimType.Idle:
		case UnitAnimType.Arrow_Idle:
		case UnitAnimType.Shielder_Idle:
		case UnitAnimType.Stunner_Idle:
		case UnitAnimType.Hero_Intro:
			return new AnimInfo(4, .15f, true);
		case UnitAnimType.Walk:
		case UnitAnimType.Arrow_Walk:
		case UnitAnimType.Shielder_Walk:
		case UnitAnimType.Stunner_Walk:
		case UnitAnimType.Victory:
		case UnitAnimType.Minion_Victory:
		case UnitAnimType.Shielder_Victory:
			return new AnimInfo(4, .1f, true);
		// The wind-up before the hit frame is the window in which the swing can be countered.
		case UnitAnimType.Minion_Attack:
		case UnitAnimType.Shielder_Attack:
			return new AnimInfo(6, .1f, false, 4);
		case UnitAnimType.Arrow_Attack:
			return new AnimInfo(8, .1f, false, 6);
		case UnitAnimType.Stunner_Attack:
			return new AnimInfo(4, .1f, false);
		case UnitAnimType.Minion_Skill_StunRock:
			return new AnimInfo(10, .1f, false, 6);
		// Trigger 0 starts the charge, trigger 1 stops it.
		case UnitAnimType.Shielder_Skill_Charge:
			return new AnimInfo(12, .1f, false, 5, 10);
		}
	}

	private UnitSkeleton unitSkeleton;
	private Unit unit;
	private UnitAnimType animType;
	private AnimInfo animInfo;
	private Vector3 animDir = new Vector3(0, -1);
	private float speedMod = 1f;
	private int frame;
	private float frameTimer;
	private bool playing;
	private int playCount;

	private void Awake() {
		unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
		unit = GetComponent<Unit>();
	}

	private void Update() {
		// A dead unit's animation calls nothing back, so its attack's end can't set it fighting again.
		if (!playing || (unit != null && unit.IsDead())) return;
		frameTimer -= Time.deltaTime * speedMod * unitSkeleton.GetFrameRateMod();
		int thisPlay = playCount;
		while (frameTimer <= 0f) {
			frameTimer += animInfo.frameTime;
			frame++;
			if (frame >= animInfo.frameCount) {
				if (animInfo.loop) {
					frame = 0;
				} else {
					frame = animInfo.frameCount - 1;
					playing = false;
					OnAnimComplete(animType);
					return;
				}
			}
			unitSkeleton.SetFrame(frame);
			for (int i = 0; i < animInfo.triggerFrames.Length; i++) {
				if (animInfo.triggerFrames[i] == frame) {
					OnAnimTrigger(animType, i);
					// The callback played another animation: this one's frames are over.
					if (thisPlay != playCount) return;
				}
			}
		}
	}

	private void Play(UnitAnimType unitAnimType, Vector3 dir, float speedMod) {
		playCount++;
		animType = unitAnimType;
		animInfo = GetAnimInfo(unitAnimType);
		animDir = dir;
		this.speedMod = speedMod;
		frame = 0;
		frameTimer = animInfo.frameTime;
		playing = true;
		unitSkeleton.SetFrame(frame);
	}

	/// <summary>
	/// Plays the animation facing dir; if it is already playing it only turns to dir.
	/// </summary>
	public void MovementDir(Vector3 dir, UnitAnimType unitAnimType) {
		if (playing && animType == unitAnimType) {
			animDir = dir;
		} else {
			Play(unitAnimType, dir, 1f);
		}
	}

	public void PlayAnim(UnitAnimType unitAnimType) {
		Play(unitAnimType, animDir, 1f);
	}

	public void PlayAnim(UnitAnimType unitAnimType, Vector3 dir, float speedMod) {
		Play(unitAnimType, dir, speedMod);
	}

	public void PlayAnimForced(UnitAnimType unitAnimType, Vector3 dir) {
		Play(unitAnimType, dir, 1f);
	}

	/// <summary>
	/// Turns the animation to dir if it is the one shown, without restarting it.
	/// </summary>
	public void UpdateAnimDir(Vector3 dir, UnitAnimType unitAnimType) {
		if (animType == unitAnimType) {
			animDir = dir;
		}
	}

	public void UpdateAnimDir(UnitAnimType unitAnimType, Vector3 dir, float speedMod) {
		if (animType == unitAnimType) {
			animDir = dir;
			this.speedMod = speedMod;
		}
	}

	/// <summary>
	/// A trigger frame of a one-shot animation was reached; index is its place in the animation's triggers.
	/// </summary>
	protected virtual void OnAnimTrigger(UnitAnimType unitAnimType, int index) {
	}

	protected virtual void OnAnimComplete(UnitAnimType unitAnimType) {
	}
}
