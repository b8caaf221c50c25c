/*
 * Starts gameMusicLoop looping at volume 0.8 as soon as the object wakes, through an AudioSource
 * that this script adds to its own object.
 */
using UnityEngine;

public class Soundtrack : MonoBehaviour
{
    [HideInInspector]
    public AudioSource audioSourceAS;
	
	public AudioClip gameMusicLoop;

    public Soundtrack() 
	{
		
    }
	
	private void Awake() 
	{
	 	
		audioSourceAS = this.gameObject.AddComponent<AudioSource>();			
		audioSourceAS.clip = gameMusicLoop;
		audioSourceAS.loop = true;
		audioSourceAS.playOnAwake = true;
		audioSourceAS.volume = 0.8f;
		audioSourceAS.Play();
				
	}	

	private void Start () {
		
	}
	
	private void Update () {
		
	}	
}
