/*
 * Spawns the UI prefab on start unless a UICore transform already exists.
 */
using UnityEngine;

[System.Serializable]
public class UILoader : MonoBehaviour {
	public GameObject UIPrefab;

	public virtual void Start () {
		if(!UICore.UICoreTransform)
			Instantiate(UIPrefab);
	}
}
