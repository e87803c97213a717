// Stand-in for the MasterAudio sound library: there is no sound device here, so calls are accepted and
// nothing is audible. The files import the namespace; a type keeps it in the assembly.
namespace DarkTonic.MasterAudio {
	public static class MasterAudio {
	}
}
