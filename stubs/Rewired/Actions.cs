// Stand-in for the Rewired input library: the game's actions and its default keyboard layout. No pads here:
// keyboard only, read from UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired {

    internal static class Actions {
        // Action ids are the positions in this list. Axes first, then one button per game button action.
        private static readonly string[] names = new string[] {
            "Move_Horizontal", "Move_Vertical", "MoveSecondary_Horizontal", "MoveSecondary_Vertical",
            "Attack_X", "Attack_Y", "Counter", "Dash", "ComboWindow",
            "Menu_Down", "Menu_Up", "Menu_Left", "Menu_Right", "Menu_Select", "Menu_Back", "Menu_Next", "Menu_Prev",
            "StartButton", "SelectButton", "RunOvermapSim", "Menu_Action_1", "Menu_Action_2",
            "Gamepad_CapsLock", "Gamepad_Delete",
        };

        private static Dictionary<string, int> ids;
        private static HashSet<string> warned = new HashSet<string>();

        /// <summary>The action's id, or -1 (with a warning, once per name) if there is no such action.</summary>
        public static int GetId(string name) {
            if (ids == null) {
                ids = new Dictionary<string, int>();
                for (int i = 0; i < names.Length; i++) ids[names[i]] = i;
            }
            int id;
            if (name != null && ids.TryGetValue(name, out id)) return id;
            if (warned.Add(name ?? "(null)")) Debug.Log("Rewired warning: no action named \"" + name + "\"");
            return -1;
        }

        /// <summary>
        /// Keyboard map 0 of category 0. Options.SetRewiredKeybinds rebinds entry i to its sync[i] key, so
        /// the order must stay; the keys are the defaults Options.init sets.
        /// </summary>
        public static KeyboardMap CreateDefaultKeyboardMap() {
            KeyboardMap map = new KeyboardMap(0, 0);
            map.Add(GetId("Menu_Select"), Pole.Positive, KeyCode.Space);
            map.Add(GetId("Menu_Up"), Pole.Positive, KeyCode.UpArrow);
            map.Add(GetId("Menu_Down"), Pole.Positive, KeyCode.DownArrow);
            map.Add(GetId("Menu_Left"), Pole.Positive, KeyCode.LeftArrow);
            map.Add(GetId("Menu_Right"), Pole.Positive, KeyCode.RightArrow);
            map.Add(GetId("Menu_Back"), Pole.Positive, KeyCode.Z);
            map.Add(GetId("Menu_Prev"), Pole.Positive, KeyCode.Delete);
            map.Add(GetId("Menu_Next"), Pole.Positive, KeyCode.PageDown);
            map.Add(GetId("Menu_Action_2"), Pole.Positive, KeyCode.X);
            map.Add(GetId("Menu_Action_1"), Pole.Positive, KeyCode.C);
            map.Add(GetId("ComboWindow"), Pole.Positive, KeyCode.F);
            map.Add(GetId("RunOvermapSim"), Pole.Positive, KeyCode.F);
            map.Add(GetId("Attack_X"), Pole.Positive, KeyCode.C);
            map.Add(GetId("Attack_Y"), Pole.Positive, KeyCode.X);
            map.Add(GetId("Dash"), Pole.Positive, KeyCode.Space);
            map.Add(GetId("Counter"), Pole.Positive, KeyCode.Z);
            map.Add(GetId("Move_Vertical"), Pole.Positive, KeyCode.UpArrow);
            map.Add(GetId("Move_Vertical"), Pole.Negative, KeyCode.DownArrow);
            map.Add(GetId("Move_Horizontal"), Pole.Negative, KeyCode.LeftArrow);
            map.Add(GetId("Move_Horizontal"), Pole.Positive, KeyCode.RightArrow);
            map.Add(GetId("StartButton"), Pole.Positive, KeyCode.Escape);
            map.Add(GetId("SelectButton"), Pole.Positive, KeyCode.Backspace);
            map.Add(GetId("MoveSecondary_Vertical"), Pole.Positive, KeyCode.W);
            map.Add(GetId("MoveSecondary_Vertical"), Pole.Negative, KeyCode.S);
            map.Add(GetId("MoveSecondary_Horizontal"), Pole.Negative, KeyCode.A);
            map.Add(GetId("MoveSecondary_Horizontal"), Pole.Positive, KeyCode.D);
            return map;
        }
    }
}
