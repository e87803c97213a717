using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class MyUtils {

	public delegate void DelVoid();
	public delegate Vector3 DelVector3();

	/// <summary>
	/// Pops the object up a little when it is selected.
	/// </summary>
	public static void LeanTweenBubble(GameObject gameObject) {
		LeanTween.cancel(gameObject);
		LeanTween.scale(gameObject, new Vector3(1.1f, 1.1f, 1f), .1f).setEase(LeanTweenType.easeOutBack).setIgnoreTimeScale(true);
	}

	/// <summary>
	/// Brings the object back to its normal scale when it is deselected.
	/// </summary>
	public static void LeanTweenOut(GameObject gameObject) {
		LeanTween.cancel(gameObject);
		LeanTween.scale(gameObject, Vector3.one, .1f).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);
	}

	/// <summary>
	/// Appends value when arr has no element at index yet, so arr[index] can be read.
	/// </summary>
	public static void StringArrPushIfIndex(int index, ref string[] arr, string value) {
		if (arr.Length <= index) {
			Array.Resize(ref arr, arr.Length + 1);
			arr[arr.Length - 1] = value;
		}
	}

	public static void DestroyChildren(Transform parent) {
		foreach (Transform child in parent) {
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}

	public static T GetEnumFromString<T>(string str) {
		return (T)Enum.Parse(typeof(T), str);
	}

	public static Color GetColor255(float r, float g, float b, float a) {
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	/// <summary>
	/// Multiplies r, g and b of every colour by the tint, keeping alpha.
	/// </summary>
	public static void TintColorArray(Color[] colorArr, Color tint) {
		for (int i = 0; i < colorArr.Length; i++) {
			colorArr[i] = TintColor(colorArr[i], tint);
		}
	}

	/// <summary>
	/// Draws overlay over baseArr, in place, by the overlay's alpha.
	/// </summary>
	public static void MergeColorArrays(Color[] baseArr, Color[] overlay) {
		for (int i = 0; i < baseArr.Length; i++) {
			Color top = overlay[i];
			float alpha = top.a + baseArr[i].a * (1f - top.a);
			if (alpha <= 0f) continue;
			Color merged = (top * top.a + baseArr[i] * baseArr[i].a * (1f - top.a)) * (1f / alpha);
			merged.a = alpha;
			baseArr[i] = merged;
		}
	}

	public static string Save_Array<T>(T[] arr, Func<T, string> saveFunc, string separator) {
		string[] saveArr = new string[arr.Length];
		for (int i = 0; i < arr.Length; i++) saveArr[i] = saveFunc(arr[i]);
		return string.Join(separator, saveArr);
	}

	/// <summary>
	/// An empty string gives an empty array; entries that load as null are left out.
	/// </summary>
	public static T[] Load_Array<T>(string save, Func<string, T> loadFunc, string separator) {
		List<T> list = new List<T>();
		if (save == string.Empty) return list.ToArray();
		foreach (string single in SplitString(save, separator)) {
			T loaded = loadFunc(single);
			if (loaded != null) list.Add(loaded);
		}
		return list.ToArray();
	}

	/// <summary>
	/// An empty string gives an empty list.
	/// </summary>
	public static List<T> Load_List<T>(string save, Func<string, T> loadFunc, string separator) {
		return new List<T>(Load_Array(save, loadFunc, separator));
	}

	public static string Save_List<T>(List<T> list, Func<T, string> saveFunc, string separator) {
		return Save_Array(list.ToArray(), saveFunc, separator);
	}

	/// <summary>
	/// The element at the saved index, or the default for -1.
	/// </summary>
	public static T Load_Index<T>(List<T> list, string save) {
		int index = int.Parse(save);
		return index < 0 ? default(T) : list[index];
	}

	public static int Save_Index<T>(List<T> list, T element) {
		return list.IndexOf(element);
	}

	public static string Save_Float(float value) {
		return value.ToString(CultureInfo.InvariantCulture);
	}

	public static float Load_Float(string save) {
		return float.Parse(save, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// True when r, g and b each differ by at most tolerance, on the 0-255 scale.
	/// </summary>
	public static bool IsColorSimilar255(Color color, Color compare, int tolerance) {
		return Mathf.Abs(color.r - compare.r) * 255f <= tolerance && Mathf.Abs(color.g - compare.g) * 255f <= tolerance && Mathf.Abs(color.b - compare.b) * 255f <= tolerance;
	}

	/// <summary>
	/// Multiplies r, g and b by the tint, keeping alpha.
	/// </summary>
	public static Color TintColor(Color color, Color tint) {
		return new Color(color.r * tint.r, color.g * tint.g, color.b * tint.b, color.a);
	}

	public static Vector3 GetRandomDir() {
		return new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
	}

	/// <summary>
	/// The vector's direction in degrees, 0 to 360, counter-clockwise from +x.
	/// </summary>
	public static float GetAngleFromVector(Vector3 dir) {
		float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
		return angle < 0 ? angle + 360 : angle;
	}

	public static Vector3 ApplyRotationToVector(Vector3 vec, float angle) {
		return Quaternion.Euler(0, 0, angle) * vec;
	}

	public static string[] SplitString(string str, string separator) {
		return str.Split(new string[] { separator }, StringSplitOptions.None);
	}
}
