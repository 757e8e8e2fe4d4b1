// Stand-in for the Rewired input library, which can't be had here: written for this project from
// its callers, with only the members they call. The host sets the axes and the pads.
using System.Collections.Generic;

namespace Rewired {
	public static class ReInput {
		public static readonly PlayerHelper players = new PlayerHelper();
	}

	public class PlayerHelper {
		readonly Player player = new Player();

		public Player GetPlayer(int playerId) => player;
	}

	public class Player {
		/// <summary>What the host set for each axis; an axis not set reads 0.</summary>
		public readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public readonly ControllerHelper controllers = new ControllerHelper();

		public float GetAxis(string actionName) => axes.GetValueOrDefault(actionName);
	}

	public class ControllerHelper {
		public readonly List<Joystick> Joysticks = new List<Joystick>();
		public int joystickCount => Joysticks.Count;
	}

	public class Joystick {
		public bool supportsVibration;
		public bool isConnected;
		public float leftMotor;
		public float rightMotor;

		public void SetVibration(float leftMotorLevel, float rightMotorLevel) {
			leftMotor = leftMotorLevel;
			rightMotor = rightMotorLevel;
		}

		public void StopVibration() {
			leftMotor = rightMotor = 0f;
		}
	}
}
