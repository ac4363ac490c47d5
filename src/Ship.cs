/*
 * Declares a collectible ship part record (position, found flag, two images, object) and a ship
 * component with empty hooks.
 */
using UnityEngine;

public struct MissingPiece {

    public Vector3 location;
    public bool found;
    public Texture foundImage;
    public Texture missingImage;
    public GameObject piece;

}

public class Ship : MonoBehaviour {

	// Use this for initialization
	void Start () {
       
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
