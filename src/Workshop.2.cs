// A piece of Workshop.cs: lines that the build needs while Workshop.cs itself is not in it yet. Delete it when Workshop.cs comes in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Workshop
{
	#region Vars
	//Main data
	public static string WORKSHOP_LOC = Application.dataPath + "/Workshop/";

	//Lists
	public static List<Workshop_Knight> workshopKnights = new List<Workshop_Knight>();
	public static List<Workshop_IndividualSprite> workshopIndividualSprites = new List<Workshop_IndividualSprite>();
	#endregion

	public static string ReadFile(string file) {
		// "-1" is returned when the read fails, so GetMD5_File then hashes the literal text "-1"
		// rather than throwing.
		string saveText = "-1";
		try {
			saveText = File.ReadAllText(file);
		}
		catch {
			Debug.Log("Could not read file: " + file);
		}
		return saveText;
	}

	public static string GetMD5_File (string file) {
		return GetMD5(ReadFile(file));
	}

	public static string GetMD5 (string save) {
		string text = "-1";
		using (MD5 md5 = MD5.Create()) {
			// Hashes the ASCII bytes of the text, so any non-ASCII character is encoded as '?' and
			// texts that differ only there give the same hash. The result is 32 lowercase hex
			// digits with the dashes removed.
			text = BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(save))).Replace("-", string.Empty).ToLower();
		}
		return text;
	}

	public static Texture2D LoadTexture(string path) {
		byte[] fileData = File.ReadAllBytes(WORKSHOP_LOC + path);
        Texture2D texture = new Texture2D(2, 2);
        // The 2x2 size is a placeholder; LoadImage replaces it with the image's real size.
        texture.LoadImage(fileData); //..this will auto-resize the texture dimensions.
		FixTransparency(texture);
        return texture;	
	}

	//Prevents artifacts when using the filter bilinear
	public static void FixTransparency(Texture2D texture) {
		 Color32[] pixels = texture.GetPixels32();
		 int width = texture.width;
		 int height = texture.height;

		 for (int y = 0; y < height; y++)  {
		     for (int x = 0; x < width; x++) {
		         // Row-major index; for width 256, x=3, y=2 gives i=515.
		         int i = (y * width) + x;
		         Color32 pixel = pixels[i];

		         if (pixel.a == 0) {
		             pixel.r = 0;
		             pixel.g = 0;
		             pixel.b = 0;

		             // With no opaque neighbour the pixel stays transparent black, as set just
		             // above.
		             bool set = false;

		             if (!set && x > 0) {
		                 set = TryAdjacent(ref pixel, pixels[i - 1]);
		             }

		             if (!set && x < width - 1)
		             {
		                 set = TryAdjacent(ref pixel, pixels[i + 1]);
		             }

		             if (!set && y > 0)
		             {
		                 set = TryAdjacent(ref pixel, pixels[i - width]);
		             }

		             if (!set && y < height - 1)
		             {
		                 set = TryAdjacent(ref pixel, pixels[i + width]);
		             }

		             pixels[i] = pixel;
		         }
		     }
		 }

		 texture.SetPixels32(pixels);
		 texture.Apply();
	}

	private static bool TryAdjacent(ref Color32 pixel, Color32 adjacent) {
	    if (adjacent.a == 0) {
	        return false;
	    }

	    pixel.r = adjacent.r;
	    pixel.g = adjacent.g;
	    pixel.b = adjacent.b;

	    return true;
	}

	public static Workshop_IndividualSprite GetWorkshopIndividualSprite(string workshopName) {
		//Cross your fingers so that the workshop name is right, as this function is only for finding Sprites
		foreach (Workshop_IndividualSprite indSprite in workshopIndividualSprites) {
			if (indSprite.GetWorkshopName() == workshopName) {
				return indSprite;
			}
		}
		Debug.Log("Cannot find Workshop_IndividualSprite " + workshopName + "!");
		return null;
	}
}
