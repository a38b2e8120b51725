/*
 * Turns its object into an invisible trigger and passes each entering rigidbody to the start
 * waypoint's FinishLine, which decides whether a lap counts.
 */
using UnityEngine;

[System.Serializable]
public class TriggerFinish : MonoBehaviour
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
		PatchPoint.StartPoint.FinishLine(other.attachedRigidbody.transform);
	}
	
}
