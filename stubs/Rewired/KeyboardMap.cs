// Stand-in for the Rewired input library: keyboard maps. No pads here: keyboard only, read from UnityEngine.Input.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired {

    public enum Pole { Positive, Negative }

    [Flags]
    public enum ModifierKeyFlags { None = 0, Control = 1, Alt = 2, Shift = 4, Command = 8 }

    /// <summary>One binding: a key that drives an action (for an axis, in one direction).</summary>
    public class ActionElementMap {
        public int id { get; internal set; }
        public int actionId { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public KeyCode keyCode { get; internal set; }
        public ModifierKeyFlags modifierKeyFlags { get; internal set; }

        internal ActionElementMap(int id, int actionId, Pole axisContribution, KeyCode keyCode, ModifierKeyFlags modifierKeyFlags) {
            this.id = id;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.keyCode = keyCode;
            this.modifierKeyFlags = modifierKeyFlags;
        }

        /// <summary>The modifier keys this binding asks for are all held.</summary>
        internal bool ModifiersHeld() {
            if ((modifierKeyFlags & ModifierKeyFlags.Control) != 0 && !Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl)) return false;
            if ((modifierKeyFlags & ModifierKeyFlags.Alt) != 0 && !Input.GetKey(KeyCode.LeftAlt) && !Input.GetKey(KeyCode.RightAlt)) return false;
            if ((modifierKeyFlags & ModifierKeyFlags.Shift) != 0 && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift)) return false;
            if ((modifierKeyFlags & ModifierKeyFlags.Command) != 0 && !Input.GetKey(KeyCode.LeftCommand) && !Input.GetKey(KeyCode.RightCommand)) return false;
            return true;
        }

        internal bool Held() { return Input.GetKey(keyCode) && ModifiersHeld(); }
        internal bool WentDown() { return Input.GetKeyDown(keyCode) && ModifiersHeld(); }
        /// <summary>Held on the previous frame: still held but not new, or released this frame.</summary>
        internal bool WasHeld() { return ((Input.GetKey(keyCode) && !Input.GetKeyDown(keyCode)) || Input.GetKeyUp(keyCode)) && ModifiersHeld(); }
    }

    public class ControllerMap {
        public int categoryId { get; private set; }
        public int layoutId { get; private set; }

        protected ControllerMap(int categoryId, int layoutId) {
            this.categoryId = categoryId;
            this.layoutId = layoutId;
        }
    }

    public class KeyboardMap : ControllerMap {
        private List<ActionElementMap> buttonMaps = new List<ActionElementMap>();

        internal KeyboardMap(int categoryId, int layoutId) : base(categoryId, layoutId) {
        }

        internal List<ActionElementMap> Entries { get { return buttonMaps; } }

        internal void Add(int actionId, Pole axisContribution, KeyCode keyCode) {
            buttonMaps.Add(new ActionElementMap(buttonMaps.Count, actionId, axisContribution, keyCode, ModifierKeyFlags.None));
        }

        /// <summary>The index-th button entry of the map, or null past the end.</summary>
        public ActionElementMap GetButtonMap(int index) {
            if (index < 0 || index >= buttonMaps.Count) return null;
            return buttonMaps[index];
        }

        /// <summary>Rebinds the entry with that id. False if the map has no such entry.</summary>
        public bool ReplaceElementMap(int elementMapId, int actionId, Pole axisContribution, KeyCode keyCode, ModifierKeyFlags modifierKeyFlags) {
            foreach (ActionElementMap entry in buttonMaps) {
                if (entry.id != elementMapId) continue;
                entry.actionId = actionId;
                entry.axisContribution = axisContribution;
                entry.keyCode = keyCode;
                entry.modifierKeyFlags = modifierKeyFlags;
                return true;
            }
            Debug.Log("Rewired: no element map with id " + elementMapId + " in keyboard map");
            return false;
        }
    }
}
