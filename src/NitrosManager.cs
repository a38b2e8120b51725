/*
 * Hides this object's own mesh on wake and keeps one of the Nitros objects active, chosen by the
 * index given to UpdateNitro.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class NitrosManager : MonoBehaviour {

	public GameObject[] Nitros;
	public MeshRenderer mesh;
	
	public virtual void Awake() {
		mesh = (MeshRenderer)(gameObject.GetComponent(typeof(MeshRenderer)));
		if(mesh){
			mesh.enabled = false;
		}
		
		UpdateNitro(0);
	}

	public virtual void UpdateNitro(int index){
		// An out-of-range index is clamped, e.g. 7 with four entries selects the last one.
		index = Mathf.Clamp(index, 0, Nitros.Length - 1);
		

		if(Nitros.Length>0){
			for(int x=0; x<Nitros.Length;x+= 1){
				Nitros[x].SetActive(false);
			}
			
			if(Nitros.Length>0){
				Nitros[index].SetActive(true);
			}
		}
	}
}
