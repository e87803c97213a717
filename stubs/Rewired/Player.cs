// Stand-in for the Rewired input library: a player reading its actions through its keyboard map. No pads here:
// keyboard only, read from UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired {

    public class Player {
        private const float RepeatDelay = 0.35f;
        private const float RepeatInterval = 0.1f;

        private class RepeatState {
            public float heldSince = -1f;
            public float nextRepeat;
            public bool hasResult;
            public float resultTime;
            public bool result;
        }

        public int id { get; private set; }
        public string name { get; private set; }
        public PlayerControllers controllers { get; private set; }

        private KeyboardMap keyboardMap;
        private Dictionary<int, RepeatState> repeatStates = new Dictionary<int, RepeatState>();

        internal Player(int id, string name, Controller keyboard) {
            this.id = id;
            this.name = name;
            keyboardMap = Actions.CreateDefaultKeyboardMap();
            controllers = new PlayerControllers(this);
            if (keyboard != null) controllers.AddController(keyboard, false);
        }

        /// <summary>The map's entries for that action, empty while this player has no keyboard.</summary>
        private List<ActionElementMap> Bindings(int actionId) {
            List<ActionElementMap> list = new List<ActionElementMap>();
            if (actionId < 0 || !controllers.HasKeyboard()) return list;
            foreach (ActionElementMap entry in keyboardMap.Entries) {
                if (entry.actionId == actionId) list.Add(entry);
            }
            return list;
        }

        /// <summary>True while any key bound to the action is held.</summary>
        public bool GetButton(string actionName) {
            foreach (ActionElementMap entry in Bindings(Actions.GetId(actionName))) {
                if (entry.Held()) return true;
            }
            return false;
        }

        /// <summary>True on the frame the action goes from not held to held.</summary>
        public bool GetButtonDown(string actionName) {
            bool wentDown = false;
            foreach (ActionElementMap entry in Bindings(Actions.GetId(actionName))) {
                if (entry.WasHeld()) return false;
                if (entry.WentDown()) wentDown = true;
            }
            return wentDown;
        }

        /// <summary>+1 while a positive-pole key is held, -1 while a negative one is, 0 for both or neither.</summary>
        public float GetAxis(string actionName) {
            bool positive = false, negative = false;
            foreach (ActionElementMap entry in Bindings(Actions.GetId(actionName))) {
                if (!entry.Held()) continue;
                if (entry.axisContribution == Pole.Positive) positive = true;
                else negative = true;
            }
            return (positive ? 1f : 0f) - (negative ? 1f : 0f);
        }

        /// <summary>True on the down frame, then every 0.1 s while held once 0.35 s have passed.</summary>
        public bool GetButtonRepeating(string actionName) {
            int actionId = Actions.GetId(actionName);
            if (actionId < 0) return false;
            RepeatState state;
            if (!repeatStates.TryGetValue(actionId, out state)) {
                state = new RepeatState();
                repeatStates[actionId] = state;
            }
            float now = Time.unscaledTime;
            // Several calls in one frame get the same answer.
            if (state.hasResult && state.resultTime == now) return state.result;

            bool result = false;
            if (!GetButton(actionName)) {
                state.heldSince = -1f;
            } else {
                bool down = GetButtonDown(actionName);
                if (down || state.heldSince < 0f) {
                    // A hold first seen after its down frame starts its delay now, without a press.
                    state.heldSince = now;
                    state.nextRepeat = now + RepeatDelay;
                    result = down;
                } else if (now + 0.0001f >= state.nextRepeat) {
                    state.nextRepeat += RepeatInterval;
                    if (state.nextRepeat <= now) state.nextRepeat = now + RepeatInterval;
                    result = true;
                }
            }
            state.hasResult = true;
            state.resultTime = now;
            state.result = result;
            return result;
        }

        /// <summary>True if a key bound anywhere in this player's map went down this frame.</summary>
        internal bool AnyBoundKeyDown() {
            foreach (ActionElementMap entry in keyboardMap.Entries) {
                if (entry.WentDown()) return true;
            }
            return false;
        }

        public class PlayerControllers {
            private Player owner;
            private List<Controller> list = new List<Controller>();
            private Controller lastActive;

            public PlayerMaps maps { get; private set; }

            internal PlayerControllers(Player owner) {
                this.owner = owner;
                maps = new PlayerMaps(owner);
            }

            public int joystickCount {
                get {
                    int count = 0;
                    foreach (Controller controller in list) {
                        if (controller.type == ControllerType.Joystick) count++;
                    }
                    return count;
                }
            }

            internal bool HasKeyboard() {
                foreach (Controller controller in list) {
                    if (controller.type == ControllerType.Keyboard) return true;
                }
                return false;
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers) {
                if (controller == null) return;
                if (removeFromOtherPlayers) {
                    foreach (Player other in ReInput.players.All) {
                        if (other != owner) other.controllers.RemoveController(controller);
                    }
                }
                if (!list.Contains(controller)) list.Add(controller);
            }

            internal void RemoveController(Controller controller) {
                list.Remove(controller);
                if (lastActive == controller) lastActive = null;
            }

            public bool ContainsController(Controller controller) {
                return controller != null && list.Contains(controller);
            }

            public void ClearControllersOfType(ControllerType controllerType) {
                list.RemoveAll(delegate (Controller controller) { return controller.type == controllerType; });
                if (lastActive != null && !list.Contains(lastActive)) lastActive = null;
            }

            /// <summary>Null until one of this player's controllers is used: the keyboard, by pressing a bound key.</summary>
            public Controller GetLastActiveController() {
                foreach (Controller controller in list) {
                    if (controller.type == ControllerType.Keyboard && owner.AnyBoundKeyDown()) lastActive = controller;
                }
                return lastActive;
            }
        }

        public class PlayerMaps {
            private Player owner;

            internal PlayerMaps(Player owner) {
                this.owner = owner;
            }

            /// <summary>The player's keyboard map is map 0 of category 0; there are no others.</summary>
            public T GetMap<T>(int categoryId, int layoutId) where T : ControllerMap {
                if (categoryId != 0 || layoutId != 0) return null;
                return owner.keyboardMap as T;
            }
        }
    }
}
