/*
 * Hides FX at start; ToggleNitroFX later shows or hides it.
 */
using UnityEngine;

[System.Serializable]
public class NitroFX : MonoBehaviour {

	public GameObject FX;

	public virtual void Start () {
		FX.SetActive(false);
	}
	
	public virtual void ToggleNitroFX (bool enabled) {
		FX.SetActive(enabled);
	}
}
