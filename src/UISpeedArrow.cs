/*
 * Turns the needle clockwise by 4.5 degrees per unit of PlayerSpeed, so a speed of 20 gives -90
 * degrees.
 */
using UnityEngine;

[System.Serializable]
public class UISpeedArrow : MonoBehaviour {
	public virtual void Update () {
		if(PatchPoint.StartPoint){
		var speed = PatchPoint.StartPoint.PlayerSpeed * 4;
		var eulerAngles = new Vector3(0, 0, -speed * 1.125f);
		transform.localRotation = Quaternion.Euler(eulerAngles);
		}
	}
}
