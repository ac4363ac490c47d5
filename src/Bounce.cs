using UnityEngine;

public class Bounce : MonoBehaviour 
{
	
	public GameObject player;
	public float height = 10;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 position = transform.position;
		// Abs of sine keeps the height between 0 and height, so the object bounces and never goes
		// below zero.
		position.y = Mathf.Abs(Mathf.Sin(Time.time)) * height;
		transform.position = position;
	}
}
