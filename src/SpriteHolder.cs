using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the game's art, set in the inspector, and hands out the button prompt sprites.
/// </summary>
public class SpriteHolder : MonoBehaviour {

	public static SpriteHolder instance;

	// Hero sprite sheets, cut in 256x256 cells by GameSettings.
	public Texture2D heroTexture_Weapons;
	public Texture2D heroTexture_WeaponsEnemy;
	public Texture2D heroTexture_Body;
	public Texture2D heroTexture_BodyEnemy;
	public Texture2D heroTexture_Helmet;
	// Hands, feet, heads and eyes, cut in 128x128 cells.
	public Texture2D heroTexture_HandsFoot;
	public Texture2D heroTexture_Head;
	public Texture2D heroTexture_Eyes;

	public Sprite keyboardEmptyKey;

	// Battle art and prefabs.
	public Material m_EnemyMinionSpriteSheet;
	public Transform t_pfEnemy_Minion_DeadBody;
	public Transform t_pfBuilding_Tent;
	public Transform t_pfBuilding_Tower;
	public Transform t_pfBuilding_Flag;
	public Transform t_pfCombo_Bolt;
	public Transform t_pfObject_Bolt;
	public Transform t_pfEffect_Text;
	public Sprite s_ShieldRed;
	public Sprite s_ShieldBlue;
	public Sprite s_Circle;
	public Sprite s_Tree_1_Grass, s_Tree_2_Grass, s_Tree_3_Grass;
	public Sprite s_Tree_1_Desert, s_Tree_2_Desert, s_Tree_3_Desert;
	public Sprite s_Tree_1_Volcano, s_Tree_2_Volcano, s_Tree_3_Volcano;

	// Overmaps: the map prefabs with their Nodes, the walls, the region colour areas and border lines,
	// one MapRegionInfo a region, and the roam areas file.
	public Transform t_pfOvermap_Map;
	public Transform t_pfOvermap_Map_Large;
	public Transform t_pfOvermap_Map_Walls;
	public Transform t_pfOvermap_Map_Large_Walls;
	public Texture2D tex_RegionsColorAreas;
	public Texture2D tex_RegionsColorAreas_Large;
	public Texture2D tex_Regions_Lines;
	public Texture2D tex_Regions_Lines_Large;
	public MapRegionInfo[] map_Alpha_MapRegionInfoArr;
	public MapRegionInfo[] map_Large_MapRegionInfoArr;
	public TextAsset mapAreas_Map_Alpha;
	public TextAsset mapAreas_Map_Large;

	// Battle maps: built when SpriteHolder is made (boot scene), because SetupNodeMap reads them while
	// the overmap is built or loaded, before any GameScene exists.
	public Transform t_pfMap_Wilderness_Small;   // NodeMap.Wilderness_1 and Wilderness_Small
	public Transform t_pfMap_Wilderness_Medium;
	public Transform t_pfMap_Wilderness_Large;
	public Transform t_pfMap_Convoy;             // NodeMap.Convoy_1
	public Transform t_pfMap_Village;            // NodeMap.Village_1
	public Transform t_pfMap_Outpost;            // NodeMap.Outpost_1
	public Transform t_pfMap_Castle;             // NodeMap.Castle_1

	private static Dictionary<string, Sprite> spriteDic = new Dictionary<string, Sprite>();

	private void Awake() {
		instance = this;
	}

	public static Sprite GetSprite(InputHandler.GamepadType gamepadType, InputHandler.ButtonAction buttonAction) {
		return GetNamedSprite(gamepadType + "_" + buttonAction);
	}

	public static Sprite GetSprite(Hero_ActionInfo.Type type) {
		return GetNamedSprite("HeroAction_" + type);
	}

	public static Sprite GetSprite(KeyCode keyCode) {
		return GetNamedSprite("Key_" + keyCode);
	}

	public static Sprite GetSpriteBlue(KeyCode keyCode) {
		return GetNamedSprite("Key_" + keyCode + "_Blue");
	}

	public static Sprite GetSpriteYellow(KeyCode keyCode) {
		return GetNamedSprite("Key_" + keyCode + "_Yellow");
	}

	public static Sprite GetSpriteRed(KeyCode keyCode) {
		return GetNamedSprite("Key_" + keyCode + "_Red");
	}

	public static Sprite GetSpriteGreen(KeyCode keyCode) {
		return GetNamedSprite("Key_" + keyCode + "_Green");
	}

	/// <summary>
	/// The prompt art is missing here: each prompt is a blank key cap named after what it shows.
	/// </summary>
	private static Sprite GetNamedSprite(string name) {
		Sprite sprite;
		if (!spriteDic.TryGetValue(name, out sprite)) {
			sprite = Sprite.Create(Texture2D.Blank(name, 32, 32), new Rect(0, 0, 32, 32), new Vector2(.5f, .5f));
			spriteDic[name] = sprite;
		}
		return sprite;
	}
}
