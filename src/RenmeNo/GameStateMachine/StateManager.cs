/*
 * Hosts the game's state machine as a single persistent component. Awake keeps the first instance
 * alive across scene loads and destroys later copies, and Start fetches the shared game data and
 * creates the first state. Each frame Update forwards to the active state's StateUpdate, and OnGUI
 * forwards to its ShowIt and then draws a pause dialog that Escape opens outside the menu states.
 * States move on by calling SwitchState, which only replaces the reference.
 */
using UnityEngine;

namespace RenmeNo.GameStateMachine {

	public class StateManager : MonoBehaviour {
		
		[HideInInspector]
		public IStateBase activeState;
		private static StateManager instanceRef;
		private bool showGUI = false;
		
		[HideInInspector]
		public GameData gameDataRef;
		
		private AudioSource musicAudioSource;
		
		public void Awake() {
			
			// The static reference holds the first manager; any later manager's object is
			// destroyed at once.
			if ( instanceRef == null ) {
				instanceRef = this;
				DontDestroyOnLoad (gameObject);
			} else {
				DestroyImmediate(gameObject);
			}

			musicAudioSource = GameObject.Find("Music").GetComponent<AudioSource>();
			
		}
		
		public static StateManager getInstance()
		{
			return instanceRef;	
		}
		
		// Use this for initialization
		public void Start () {
			gameDataRef = GameData.getInstance ();
			activeState = new BeginState(this);
		}
		
		// Update is called once per frame
		public void Update () {
			
			if ( activeState != null ) {
				activeState.StateUpdate();
			} 
		}
		
		public void FixedUpdate()
		{
			// Compares full type names, so the pause dialog is never opened from the intro, menu
			// or online setup states.
			if(!activeState.GetType().ToString().Equals("RenmeNo.GameStateMachine.BeginState") && !activeState.GetType().ToString().Equals("RenmeNo.GameStateMachine.SetupState") && !activeState.GetType().ToString().Equals("RenmeNo.GameStateMachine.MPSetupState"))
			{
				if( Input.GetKey (KeyCode.Escape) || Input.GetKeyDown (KeyCode.Escape) ) { 
					showGUI = true;
				}
			}
			
		}
		
		
		public void OnGUI() {	
			
			GUI.depth = 1;
			GUI.skin = gameDataRef.guiSkin;
			
			// The state draws first so the pause dialog is drawn over it.
			if ( activeState != null ) {
				activeState.ShowIt();
			} 
			
			if (showGUI) {
				
				Screen.showCursor = true;
				
				GUI.Label(new Rect(50,50,450,80), "Go Back to Main Menu? : " , GUI.skin.GetStyle("bigBannerStyle"));
				Rect buttonRect = new Rect(50, 50, 200, 200);
				buttonRect.y += 50;
				
				if(GUI.Button(buttonRect, "Yes"))
				{
					showGUI = false;
					
					// In multiplayer the player's status is set to out of room, and the room is
					// left and deleted before going back to the menu.
					if (gameDataRef.isMultiPlayer) {
						StartCoroutine(AppwarpInit.getInstance().updateMyMPStatus(AppwarpInit.OUTROOM_STATUS));
						AppwarpInit.getInstance().leaveAndUnsubscribeCurrentRoom();
						AppwarpInit.getInstance().deleteRoom();
					}
					
					SwitchState(new SetupState(this));
				}

				buttonRect.y += buttonRect.height;
				if(GUI.Button(buttonRect, "No"))
				{
					showGUI = false;
					// The cursor is hidden again only in a play state, which hides it during play;
					// the other screens take clicks.
					Screen.showCursor = !(activeState is PlayStateScene || activeState is MPPlayStateScene);
				}
				
			}
			
		}
		
		/// <summary>
		/// No exit step runs for the old state; the new one has already done its setup in its
		/// constructor.
		/// </summary>
		public void SwitchState( IStateBase newState ) {
			activeState = newState;
		}
		
		public void Restart() {
			Destroy (gameObject);
			Application.LoadLevel ("HHLevel0");
		}
		
	}
	
}
