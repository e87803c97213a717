using UnityEngine;

/// <summary>
/// The boot scene: the kept SpriteHolder with its sheets (built once), the Dont_Destroy_Creator object,
/// then the main menu is loaded.
/// </summary>
public class Scene_ControllerRecommended : MonoBehaviour {

	public static void Build() {
		if (SpriteHolder.instance == null) {
			GameObject spriteHolder = new GameObject("SpriteHolder");
			SpriteHolder holder = spriteHolder.AddComponent<SpriteHolder>();
			// Missing art: blank sheets of the sizes GameSettings cuts 256x256 cells from.
			holder.heroTexture_Weapons = Texture2D.Blank("heroTexture_Weapons", 2048, 1024);
			holder.heroTexture_WeaponsEnemy = Texture2D.Blank("heroTexture_WeaponsEnemy", 2048, 1024);
			holder.heroTexture_Body = Texture2D.Blank("heroTexture_Body", 2048, 768);
			holder.heroTexture_BodyEnemy = Texture2D.Blank("heroTexture_BodyEnemy", 2048, 768);
			holder.heroTexture_Helmet = Texture2D.Blank("heroTexture_Helmet", 2048, 768);
			holder.heroTexture_HandsFoot = Texture2D.Blank("heroTexture_HandsFoot", 256, 256);
			holder.heroTexture_Head = Texture2D.Blank("heroTexture_Head", 1024, 384);
			holder.heroTexture_Eyes = Texture2D.Blank("heroTexture_Eyes", 1024, 384);
			holder.keyboardEmptyKey = Sprite.Create(Texture2D.Blank("keyboardEmptyKey", 32, 32), new Rect(0, 0, 32, 32), new Vector2(.5f, .5f));
			Scene_GameScene.BuildSpriteHolderContent(holder);
			Object.DontDestroyOnLoad(spriteHolder);
		}
		new GameObject("Dont_Destroy_Creator").AddComponent<Dont_Destroy_Creator>();
		new GameObject("ControllerRecommended").AddComponent<Scene_ControllerRecommended>();
	}

	private void Start() {
		Loader.Load("MainMenu");
	}
}
