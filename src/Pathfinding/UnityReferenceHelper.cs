using Pathfinding.Util;
namespace Pathfinding {
	using UnityEngine;

	/** GUID-Reference helper, can be used to attach GUIDs to a game object.
	 * GUIDs are primarily used for grid graphs to make it possible to determine if any nodes are lost between scene saves.
	 * A GUID is a text token which is unique. For all practical purposes it is guaranteed to be unique.
	 * \shadowimage{guid.png}
	 * \see AstarData::FindGraphWhichContainsNode
	 */
	[ExecuteInEditMode]
	public class UnityReferenceHelper : MonoBehaviour {
		[HideInInspector]
		[SerializeField]
		private string guid;

		/** GUID of this object */
		public string GetGUID() {
			return guid;
		}


		/** Sets guid of the game object */
		public void Awake () {
			Reset ();
		}
		

		/** Hook for OnEnable
		  * Only guaranteed to be called in the editor
		  */
		public void Reset () {

			//Create new GUID if none exists or if another object has the same guid (happens if an object is duplicated or copy pasted)
			if (guid == null || guid==string.Empty) {
				guid = Pathfinding.Util.Guid.NewGuid().ToString();
				Debug.Log ("Created new GUID - "+guid);
			} else {

				// Duplicating or copy-pasting an object also copies its serialized guid, so every
				// helper in the scene is checked for a clash.
				UnityReferenceHelper[] helpers = FindObjectsOfType(typeof(UnityReferenceHelper)) as UnityReferenceHelper[];

				foreach (UnityReferenceHelper ur in helpers) {
        			// Skipping this object itself is required, or its own guid would always count
        			// as a duplicate.
        			if(ur != this && guid == ur.guid) {
        				guid = Pathfinding.Util.Guid.NewGuid().ToString();
						Debug.Log ("Created new GUID - "+guid);
						// Only one new guid is made, and it is not checked again.
						break;
					}
				}
			}
		}
	}
}
