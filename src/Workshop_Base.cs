/*
 * Identifies a workshop item by a parent folder under WORKSHOP_LOC and an ini file name, and Init
 * checks that both exist before subclasses read them. Equality and the display name use only
 * parent and name.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;

public class Workshop_Base {

    public string parent;   // or UUID
    public string name;     // or file name

    public Workshop_Base() {

    }

    public Workshop_Base(string parent, string name) {
        this.parent = parent;
        this.name = name;
    }

    public virtual void Init() {
        // make sure the file exists
        if (!new DirectoryInfo(Workshop.WORKSHOP_LOC + parent).Exists) {
            Debug.Log("Missing workshop parent: " + parent);
            // Each failure throws an ArgumentException tagged missing_parent or missing_ini, so
            // callers can tell them apart.
            throw new ArgumentException("Missing workshop parent: " + parent, "missing_parent");
        }
        if (!new FileInfo(Workshop.WORKSHOP_LOC + parent + "/" + name + ".ini").Exists) {
            Debug.Log("Missing workshop ini: " + parent + "/" + name);
            throw new ArgumentException("Missing workshop ini: " + parent + "/" + name, "missing_ini");
        }
    }

    public bool Equals(Workshop_Base other) {
        return parent == other.parent &&
        name == other.name;
    }
    /// <summary>
    /// Joined with '|', e.g. parent abc and name sword give abc|sword.
    /// </summary>
    public string GetWorkshopName() {
        return parent + "|" + name;
    }
    public FileInfo GetFileInfo() {
        return new FileInfo(Workshop.WORKSHOP_LOC + parent + "/" + name + ".ini");
    }

}
