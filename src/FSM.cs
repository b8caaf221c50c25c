/*
 * Base MonoBehaviour that forwards Unity's Start, Update and FixedUpdate to empty virtual hooks,
 * so subclasses implement Initialize, FSMUpdate and FSMFixedUpdate and share the protected fields.
 */
using UnityEngine;

public class FSM : MonoBehaviour{
	protected Transform playerTransform;
	protected Vector3 destPos;
	protected GameObject [] pointList;
	protected GameObject [] botSpawnPointList;
	
	protected float shootRate;
	protected float elapsedTime;
	
	protected virtual void Initialize() { }
	protected virtual void FSMUpdate() { }
	protected virtual void FSMFixedUpdate() { }
	
	void Start() {
		Initialize();
	}
	
	// Update is called once per frame
	void Update() {
		FSMUpdate();
	}
	
	void FixedUpdate() {
		FSMFixedUpdate();
	}
}
