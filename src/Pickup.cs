/*
 * Component whose Start and Update methods are both empty.
 */
using UnityEngine;

public class Pickup : MonoBehaviour 
{
	// Methods
	
	void Start () 
	{
		
	}
	
	void Update () 
	{
	}
}
