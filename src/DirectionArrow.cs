/*
 * Each physics step, eases this object's rotation toward the player's current track point, keeping
 * the last target when no start point exists.
 */
using UnityEngine;

[System.Serializable]
public class DirectionArrow : MonoBehaviour {

	public float AngularSpeed = 10;

	private Transform Target;

	public virtual void FixedUpdate () {
		if(PatchPoint.StartPoint){
			Target = PatchPoint.StartPoint.PlayerActualPoint;
		}
		
		
		if(Target){
			Quaternion rot = Quaternion.LookRotation(Target.position - transform.position);
			transform.rotation = Quaternion.Lerp(transform.rotation,rot,Time.fixedDeltaTime*AngularSpeed);
		}

	}
}
