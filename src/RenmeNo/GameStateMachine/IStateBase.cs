namespace RenmeNo.GameStateMachine {
	/// <summary>
	/// A screen of the game: StateManager calls StateUpdate from Update and ShowIt from OnGUI.
	/// </summary>
	public interface IStateBase {
		void StateUpdate();
		void ShowIt();
	}
}
