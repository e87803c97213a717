// Stand-in for the CodeMonkey.Utils helper library: the files import the namespace and call none of its
// members; a type keeps the namespace in the assembly.
namespace CodeMonkey.Utils {
	public static class UtilsClass {
	}
}
