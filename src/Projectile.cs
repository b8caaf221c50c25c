using UnityEngine;
	
public class Projectile : MonoBehaviour
{
	public GameObject projectile;  

	/// <summary>
	/// Starts at 0 so the first activation is not delayed.
	/// </summary>
	private float nextActivationTime = 0.0f; //defines the next activation time, set to 0 to activate instantly
	private float speed = 20.0f; 
	//speed is defined as floating point variable to set its strenght
	private float activateRate = 0.3f;
	//activate rate to set the speed in which the projectile will be fired. 
	
	private void Start()
	{
	}
	
	private void Update()
	{
		
	}
	
	//function Activate to fire projectile
	private void Activate() 
	{
			
		GameObject bullet;
		
		//instantiate projectile at the current position and rotation of gun
		bullet = (GameObject)Instantiate(projectile, transform.position, transform.rotation);
		
		//add velocity, "forward" is forward direction of the gun 
		bullet.rigidbody.velocity = transform.forward * speed;
		
		//set it to ignore the collider of its own source.
		Physics.IgnoreCollision(bullet.collider, collider);
	}
}
