/*
 * Loads one workshop knight skin: the constructor runs Init, which checks the folder, ini and png,
 * reads the name and spawn side from the ini's key=value lines, and loads the png as the texture.
 * Equals_Deep compares name and file hashes, and GetAllList exposes the list held by Workshop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class Workshop_Knight : Workshop_Base {

    public string knightName = string.Empty;
    public Texture2D texture;
    public SpawnAs spawnAs;

    public Workshop_Knight(string parent, string name) {
        this.parent = parent;
        this.name = name;
        Init();
    }

    public override void Init() {
        base.Init();
        if (!new FileInfo(Workshop.WORKSHOP_LOC + parent + "/" + name + ".png").Exists) {
            Debug.Log("Missing workshop png: " + parent + "/" + name);
            throw new ArgumentException("Missing workshop png: " + parent + "/" + name, "missing_png");
        }

        // parsing
        string[] lines = File.ReadAllLines(Workshop.WORKSHOP_LOC + "/" + parent + "/" + name + ".ini");
        foreach (string line in lines) {
            // Only the text up to the next '=' is used as a value; lines without '=' and unknown
            // keys are skipped.
            string[] split = line.Split(new string[] { "=" }, StringSplitOptions.None);
            if (split.Length < 2) continue;
            switch (split[0]) {

                case "Type":
                    // not used. Always Player;
                    break;
                case "Name":
                    knightName = split[1];

                    // filter uneccesary characters
                    string allowedChars = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ 0123456789.-";
                    // Characters outside ASCII letters, digits, space, '.' and '-' are dropped,
                    // then the name is cut to 15 characters.
                    string filteredName = string.Empty;
                    foreach (char ch in knightName) {
                        if (allowedChars.IndexOf(ch) != -1) {
                            filteredName += ch;
                        }
                    }
                    knightName = filteredName;
                    if (knightName.Length > 15) {
                        knightName = knightName.Substring(0, 15);
                    }
                    break;
                case "SpawnAs":
                    // F anywhere in the value allows friendly and E allows enemy; both letters or
                    // neither give Both.
                    bool friendly = true;
                    bool enemy = true;
                    if (!split[1].Contains("F")) friendly = false;
                    if (!split[1].Contains("E")) enemy = false;

                    spawnAs = SpawnAs.Both;
                    if (friendly && !enemy) spawnAs = SpawnAs.Friendly;
                    if (!friendly && enemy) spawnAs = SpawnAs.Enemy;
                    break;
            }
        }

        texture = Workshop.LoadTexture(parent + "/" + name + ".png");
        texture.name = "Workshop_Texture_" + knightName;
    }

    /// <summary>
    /// Parent is not compared, so the same files in two folders count as equal.
    /// </summary>
    public bool Equals_Deep(Workshop_Knight other) {
        return 
        name == other.name &&
        Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + parent + "/" + name + ".ini") == 
        Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + other.parent + "/" + other.name + ".ini") &&
        Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + parent + "/" + name + ".png") == 
        Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + other.parent + "/" + other.name + ".png");
    }

    /// <summary>
    /// Returns the shared list itself, so changes made through it change Workshop's list.
    /// </summary>
    public static List<Workshop_Knight> GetAllList() {
        return Workshop.workshopKnights;
    }

}
