/*
 * Hides this object's own mesh and shows exactly one wheel model, starting with the first.
 */
using UnityEngine;

[System.Serializable]
public class WheelsManager : MonoBehaviour {
	public GameObject[] Wheels;
	public MeshRenderer mesh;

	public virtual void Awake () {
		mesh = (MeshRenderer)gameObject.GetComponent(typeof(MeshRenderer));
		if(mesh)
			mesh.enabled = false;
		UpdateWheels(0);
	}

	public virtual void UpdateWheels (int index) {
		// Out-of-range indices are clamped, so with three wheels, -1 shows the first and 9 shows
		// the last.
		index = Mathf.Clamp(index, 0, Wheels.Length - 1);
		if(Wheels.Length > 0){
			foreach(GameObject Wheel in Wheels){
				Wheel.SetActive(false);
			}
			if(Wheels.Length > 0)
				Wheels[index].SetActive(true);
		}
	}
}
