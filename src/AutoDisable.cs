/*
 * Each time the object is enabled, waits LifeTime seconds and then destroys it if bDestroy is set,
 * otherwise just deactivates it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AutoDisable : MonoBehaviour {

	public float		LifeTime;
	public bool			bDestroy;

	public virtual void OnEnable () {
		StartCoroutine_Auto( CountDown() );
	}

	public virtual IEnumerator CountDown () {
		yield return new WaitForSeconds (LifeTime);
		if(bDestroy){
			Destroy( gameObject);
		}else{
			gameObject.SetActive(false);
		}
	}
}
