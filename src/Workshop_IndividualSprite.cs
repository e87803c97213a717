/*
 * Loads one workshop equipment sprite: the constructor runs Init, which checks the folder, ini and
 * png, parses the ini's key=value lines into type, name, spawn side and use limit, and loads the
 * png as the texture. GetTextureThumbnail cuts a 256 square from the texture once and caches it,
 * and the static helpers read the shared list held by Workshop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class Workshop_IndividualSprite : Workshop_Base {

    public enum Type { Weapon, Secondary, Armor, Helmet }

    public string spriteName = string.Empty;
    public Texture2D texture;
    private Texture2D textureThumbnail;

    public Workshop_IndividualSprite.Type type;
    public SpawnAs spawnAs;

    public int useCountMax;


    public Workshop_IndividualSprite(string parent, string name) {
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
        // Each line is split on '=' and only the text before any second '=' is kept as the value;
        // lines without '=' and unknown keys are skipped, and a repeated key overwrites the
        // earlier one.
        foreach (string line in lines) {
            string[] split = line.Split(new string[] { "=" }, StringSplitOptions.None);
            if (split.Length < 2) continue;
            switch (split[0]) {

                case "Type":
                    type = MyUtils.GetEnumFromString<Type>(split[1]);
                    break;
                case "Name":
                    spriteName = split[1];

                    // filter uneccesary characters
                    string allowedChars = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ 0123456789.-";
                    // Characters outside ASCII letters, digits, space, '.' and '-' are dropped
                    // before the 20-character cut, e.g. 'Axe #1!' becomes 'Axe 1'.
                    string filteredName = string.Empty;
                    foreach (char ch in spriteName) {
                        if (allowedChars.IndexOf(ch) != -1) {
                            filteredName += ch;
                        }
                    }
                    spriteName = filteredName;
                    if (spriteName.Length > 20) {
                        spriteName = spriteName.Substring(0, 20);
                    }
                    break;
                case "SpawnAs":
                    // The value is checked for F and E anywhere: F alone gives Friendly, E alone
                    // gives Enemy, and both or neither give Both.
                    bool friendly = true;
                    bool enemy = true;
                    if (!split[1].Contains("F")) friendly = false;
                    if (!split[1].Contains("E")) enemy = false;

                    spawnAs = SpawnAs.Both;
                    if (friendly && !enemy) spawnAs = SpawnAs.Friendly;
                    if (!friendly && enemy) spawnAs = SpawnAs.Enemy;
                    break;
                case "UseCountMax":
                    // A value that does not parse leaves useCountMax at 0.
                    int.TryParse(split[1], out useCountMax);
                    break;
            }
        }

        texture = Workshop.LoadTexture(parent + "/" + name + ".png");
        texture.name = "Workshop_Texture_" + spriteName;
    }

    public Texture2D GetTextureThumbnail() {
        // Built only on the first call; the texture must cover the chosen region.
        if (textureThumbnail != null) return textureThumbnail;

        textureThumbnail = new Texture2D(256, 256);
        // get correct sprite loc
        switch (type) {
            case Type.Weapon:
            default:
                textureThumbnail.SetPixels(texture.GetPixels(0, 0, 256, 256));
                break;

            case Type.Secondary:
                textureThumbnail.SetPixels(texture.GetPixels(0, 0, 256, 256));
                break;

            // Helmet and armor take the square starting 512 pixels up from the bottom edge;
            // weapon, secondary and any other type take the bottom-left square.
            case Type.Helmet:
                textureThumbnail.SetPixels(texture.GetPixels(0, 512, 256, 256));
                break;

            case Type.Armor:
                textureThumbnail.SetPixels(texture.GetPixels(0, 512, 256, 256));
                break;
        }
        textureThumbnail.Apply();
        return textureThumbnail;
    }

    public bool CanUseFriendly() {
        return spawnAs == SpawnAs.Both || spawnAs == SpawnAs.Friendly;
    }
    public bool CanUseEnemy() {
        return spawnAs == SpawnAs.Both || spawnAs == SpawnAs.Enemy;
    }

    /// <summary>
    /// Matches on name and the MD5 of both files, not on parent, so identical copies in different
    /// folders compare equal.
    /// </summary>
    public bool Equals_Deep(Workshop_IndividualSprite other) {
        return 
        name == other.name &&
        Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + parent + "/" + name + ".ini") == 
        Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + other.parent + "/" + other.name + ".ini") &&
        Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + parent + "/" + name + ".png") == 
        Workshop.GetMD5_File(Workshop.WORKSHOP_LOC + other.parent + "/" + other.name + ".png");
    }

    public static List<Workshop_IndividualSprite> GetAllList() {
        return Workshop.workshopIndividualSprites;
    }
    /// <summary>
    /// Returns a new filtered list; the shared list is not changed.
    /// </summary>
    public static List<Workshop_IndividualSprite> GetAllIndividualSprites_Type(Type type) {
        List<Workshop_IndividualSprite> rest = new List<Workshop_IndividualSprite>();
        foreach (Workshop_IndividualSprite single in GetAllList()) {
            if (single.type == type) rest.Add(single);
        }
        return rest;
    }

}
