/*
 * Turns its object into an invisible trigger that stops any entering rigidbody and has the start
 * waypoint put it back on track.
 */
using UnityEngine;

[System.Serializable]
public class TriggerReset : MonoBehaviour
{
	public virtual void Awake()
	{
		MeshRenderer r = (MeshRenderer) transform.GetComponent(typeof(MeshRenderer));
		Collider col = (Collider) transform.GetComponent(typeof(Collider));
		if (r) r.enabled = false;
		if (col) col.isTrigger = true;
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
		// Velocity is cleared first, so the car does not carry its speed to the spot it is reset
		// to.
		other.attachedRigidbody.velocity = Vector3.zero;
		PatchPoint.StartPoint.ResetCar(other.attachedRigidbody.transform);
	}
	
}
