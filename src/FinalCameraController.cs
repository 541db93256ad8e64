/*
 * Adds no behaviour: Start and Update are empty.
 */
using UnityEngine;

public class FinalCameraController : MonoBehaviour
{

	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}
