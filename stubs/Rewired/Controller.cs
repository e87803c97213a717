// Stand-in for the Rewired input library: controllers. No pads here: keyboard only, read from UnityEngine.Input.
using System;

namespace Rewired {

    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public class Controller {
        public int id { get; private set; }
        public string name { get; private set; }
        public string hardwareName { get; private set; }
        public string hardwareIdentifier { get; private set; }
        public ControllerType type { get; private set; }

        public Controller(ControllerType type, int id, string name, string hardwareName, string hardwareIdentifier) {
            this.type = type;
            this.id = id;
            this.name = name;
            this.hardwareName = hardwareName;
            this.hardwareIdentifier = hardwareIdentifier;
        }
    }

    public class Joystick : Controller {
        public Guid hardwareTypeGuid { get; private set; }

        public Joystick(int id, string name, string hardwareName, string hardwareIdentifier, Guid hardwareTypeGuid)
            : base(ControllerType.Joystick, id, name, hardwareName, hardwareIdentifier) {
            this.hardwareTypeGuid = hardwareTypeGuid;
        }
    }

    public class ControllerStatusChangedEventArgs : EventArgs {
        public ControllerType controllerType { get; private set; }
        public int controllerId { get; private set; }
        public string name { get; private set; }

        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType) {
            this.name = name;
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }
    }
}
