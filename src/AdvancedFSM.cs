using System.Collections.Generic;

/// <summary>
/// A machine of FSMStates: the first state added is the current one, and a transition moves to
/// the state the current one maps it to.
/// </summary>
public class AdvancedFSM : FSM {
	private List<FSMState> fsmStates = new List<FSMState>();
	private FSMState currentState;

	public FSMState CurrentState { get { return currentState; } }
	public FSMStateID CurrentStateID { get { return currentState.ID; } }

	public void AddFSMState(FSMState state) {
		if (fsmStates.Count == 0)
			currentState = state;
		fsmStates.Add(state);
	}

	/// <summary>
	/// A transition the current state does not map (None among them) leads to None, which no state
	/// has, so nothing changes.
	/// </summary>
	public void PerformTransition(Transition t) {
		FSMStateID id = currentState.GetOutputState(t);
		foreach (FSMState state in fsmStates) {
			if (state.ID == id) {
				currentState = state;
				return;
			}
		}
	}
}
