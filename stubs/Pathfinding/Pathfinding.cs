// Stand-in for the A* Pathfinding Project: the files import the namespace; the battle's grid graph
// comes with the battle scene.
namespace Pathfinding {
	public static class AstarNamespace {
	}
}
