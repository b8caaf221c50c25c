using UnityEngine;

namespace RenmeNo.GameStateMachine {
	/// <summary>
	/// The first screen: the splash with the disclaimer, while the intro music that GameData.Start
	/// began plays on. Play goes to the main menu, whose SetupState stops that music.
	/// </summary>
	public class BeginState : IStateBase {
		private StateManager manager;

		public BeginState(StateManager managerRef) {
			manager = managerRef;
		}

		public void StateUpdate() {
		}

		public void ShowIt() {
			GUI.depth = 1;
			GUI.skin = manager.gameDataRef.guiSkin;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), manager.gameDataRef.beginStateSplash, ScaleMode.StretchToFill);
			GUI.DrawTexture(new Rect(0, Screen.height - 100, Screen.width, 100), manager.gameDataRef.disclaimer);
			if (GUI.Button(new Rect(Screen.width / 2 - 100, Screen.height / 2 + 50, 200, 150), "Play")) {
				manager.SwitchState(new SetupState(manager));
			}
		}
	}
}
