// Stand-in for the MasterAudio sound library: there is no sound device here, so calls are accepted and
// nothing is audible.
using UnityEngine;

namespace DarkTonic.MasterAudio {
	public static class MasterAudio {
		public static void PlaySound(string sType, float volumePercentage = 1f) { }
		public static void PlaySound3DAtVector3(string sType, Vector3 sourcePosition, float volumePercentage = 1f) { }
	}
}
