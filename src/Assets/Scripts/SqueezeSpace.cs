using UnityEngine;

/// <summary>
/// Data only. Start and Update are empty.
/// </summary>
public class SqueezeSpace : MonoBehaviour
{
    public bool entrance;
    public SqueezeHoleMovement.CompassDirections exitCompassDirection;

    public SqueezeHoleMovement.CompassDirections[] compassDirectionsAvailable;

    public SqueezeSpace[] compassDirectionalObjects;
    public MobilitySpot myMS;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
