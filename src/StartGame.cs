/*
 * Shows the intro for Delay seconds, or until any key is pressed, then loads the main menu scene.
 */
using UnityEngine;

[System.Serializable]
public class StartGame : MonoBehaviour
{
	public float Delay = 3;
	public string MainMenuScene = "MainMenu";
	public virtual System.Collections.IEnumerator Start()
	{
		yield return new WaitForSeconds(Delay);
		Application.LoadLevel(MainMenuScene);
	}
	
	public virtual void Update()
	{
		if (Input.anyKey) Application.LoadLevel(MainMenuScene);
	}
	
}
