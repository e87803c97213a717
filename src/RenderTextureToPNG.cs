using UnityEngine;
using System.IO;

/// <summary>
/// Writes the camera's target RenderTexture to RenderTextureSpriteSheet.png once, skipping the
/// first frame.
/// </summary>
public class RenderTextureToPNG : MonoBehaviour {
    bool save = true;
    bool firstFrame = true;

    /// <summary>
    /// firstFrame is cleared in LateUpdate, so the first OnPostRender that runs after a LateUpdate
    /// does the capture.
    /// </summary>
    private void OnPostRender() {
        if (firstFrame) {
            return;
        }

        if (!save) {
            return;
        }
        // Cleared before the null check, so a missing target texture means no capture is tried
        // again.
        save = false;

        Camera camera = GetComponent<Camera>();
        RenderTexture outputTexture = camera.targetTexture;

        if (outputTexture == null) {
            Debug.Log("No RenderTexture!");
            return;
        }

        // ReadPixels reads from the active RenderTexture, so this must be set first.
        RenderTexture.active = outputTexture;

        Texture2D tex = new Texture2D(outputTexture.width, outputTexture.height, TextureFormat.ARGB32, true);
        Rect rectReadPicture = new Rect(0, 0, outputTexture.width, outputTexture.height);
        tex.ReadPixels(rectReadPicture, 0, 0);

        byte[] byteArray = tex.EncodeToPNG();
        File.WriteAllBytes("RenderTextureSpriteSheet.png", byteArray);

        Debug.Log("Saved RenderTextureSpriteSheet.png");
    }

    private void LateUpdate() {
        firstFrame = false;
    }
}
