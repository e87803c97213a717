/*
 * Loads the area data and spawns the wall prefab for the chosen overmap map. Each method switches
 * on Overmap.Map with the default case falling into Large, so any unlisted map value is built as
 * Large. Both methods are static and read their assets from SpriteHolder.instance.
 */
using UnityEngine;
using UnityEngine.UI;


/*
 * Builds the Overmap
 * */
public class OvermapBuilder : MonoBehaviour {
    private static OvermapBuilder instance;

    
	private void Awake() {
        instance = this;
    }



    
    public static void Build_MapAreas(Overmap.Map overmapMap) {
        switch (overmapMap) {
        default:
        case Overmap.Map.Large:
            Overmap_MapAreas.LoadAreasDicFromFile(SpriteHolder.instance.mapAreas_Map_Large);
            break;
        case Overmap.Map.Alpha:
            Overmap_MapAreas.LoadAreasDicFromFile(SpriteHolder.instance.mapAreas_Map_Alpha);
            break;
        }
    }


    public static void Build_Walls(Overmap.Map overmapMap) {
        Transform mapWallTransform;
        switch (overmapMap) {
        default:
        case Overmap.Map.Large:
            mapWallTransform = Instantiate(SpriteHolder.instance.t_pfOvermap_Map_Large_Walls);
            break;
        case Overmap.Map.Alpha:
            mapWallTransform = Instantiate(SpriteHolder.instance.t_pfOvermap_Map_Walls);
            break;
        }
    }
}
