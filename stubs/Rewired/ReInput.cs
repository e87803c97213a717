// Stand-in for the Rewired input library: the entry point (players and controllers). No pads here: keyboard
// only, read from UnityEngine.Input; the keyboard belongs to player 0.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired {

    public static class ReInput {
        public static ControllerList controllers { get; private set; }
        public static PlayerList players { get; private set; }

#pragma warning disable 0067
        /// <summary>Raised when a pad is plugged in. There are no pads here, so it never is.</summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
#pragma warning restore 0067

        static ReInput() {
            controllers = new ControllerList();
            players = new PlayerList();
        }

        public class PlayerList {
            private List<Player> all = new List<Player>();

            internal PlayerList() {
                // Player 0 plays with the keyboard; player 1 only gathers joysticks (none here).
                all.Add(new Player(0, "Player0", ReInput.controllers.keyboard));
                all.Add(new Player(1, "Player1", null));
            }

            internal IList<Player> All { get { return all; } }

            public Player GetPlayer(int playerId) {
                if (playerId < 0 || playerId >= all.Count) {
                    Debug.Log("Rewired warning: no player with id " + playerId);
                    return null;
                }
                return all[playerId];
            }
        }

        public class ControllerList {
            private List<Joystick> joysticks = new List<Joystick>();

            internal Controller keyboard { get; private set; }

            internal ControllerList() {
                keyboard = new Controller(ControllerType.Keyboard, 0, "Keyboard", "Keyboard", "Keyboard");
            }

            /// <summary>The connected pads: always none here.</summary>
            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }

            public Joystick GetJoystick(int joystickId) {
                foreach (Joystick joystick in joysticks) {
                    if (joystick.id == joystickId) return joystick;
                }
                return null;
            }
        }
    }
}
