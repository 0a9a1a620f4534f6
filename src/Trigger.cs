/*
 * Relays Unity's physics messages for trigger and collision enter, stay and exit on this
 * GameObject to C# events, so other scripts can subscribe instead of adding their own message
 * methods. Each handler checks for subscribers first, because raising an event with none attached
 * would throw a NullReferenceException.
 */
using UnityEngine;

public class Trigger : MonoBehaviour
{
	public delegate void TriggerCallbackDelegate(Collider coll);
	public delegate void CollisionCallbackDelegate(Collision coll);

	public event TriggerCallbackDelegate    OnTriggerEntered;
	public event TriggerCallbackDelegate    OnTriggerStayed;
	public event TriggerCallbackDelegate    OnTriggerExited;
	
	public event CollisionCallbackDelegate	OnCollisionEntered;
	public event CollisionCallbackDelegate	OnCollisionStayed;
	public event CollisionCallbackDelegate	OnCollisionExited;
	
	void OnTriggerEnter(Collider coll)
	{
		if (OnTriggerEntered!=null)
			OnTriggerEntered(coll);
	}
	
	void OnTriggerStay(Collider coll)
	{
		if (OnTriggerStayed!=null)
			OnTriggerStayed(coll);
	}
	
	void OnTriggerExit(Collider coll)
	{
		if (OnTriggerExited!=null)
			OnTriggerExited(coll);
	}
	
	void OnCollisionEnter(Collision coll)
	{
		if (OnCollisionEntered!=null)
			OnCollisionEntered(coll);
	}
	
	void OnCollisionStay(Collision coll)
	{
		if (OnCollisionStayed!=null)
			OnCollisionStayed(coll);
	}

	void OnCollisionExit(Collision coll)
	{
		if (OnCollisionExited!=null)
			OnCollisionExited(coll);
	}
}
