using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named lists of world positions on the overmap, read from a text file. Format: one area per line,
/// "Name=x,y;x,y;...", e.g. "Region_0_RoamPositions=120.5,80;300,95". Points are world positions (z = 0)
/// with '.' as the decimal point; blank lines and lines starting with '#' are skipped.
/// </summary>
public static class Overmap_MapAreas {

	public static Dictionary<string, List<Vector3>> areasDic;

	public static void LoadAreasDicFromFile(TextAsset textAsset) {
		areasDic = new Dictionary<string, List<Vector3>>();
		foreach (string fileLine in textAsset.text.Split('\n')) {
			string line = fileLine.Trim();
			if (line == "" || line.StartsWith("#")) continue;
			string[] nameAndPoints = line.Split('=');
			List<Vector3> positionList = new List<Vector3>();
			foreach (string point in nameAndPoints[1].Split(';', StringSplitOptions.RemoveEmptyEntries)) {
				string[] xy = point.Split(',');
				positionList.Add(new Vector3(MyUtils.Load_Float(xy[0]), MyUtils.Load_Float(xy[1])));
			}
			areasDic[nameAndPoints[0].Trim()] = positionList;
		}
	}
}
