/*
 * Saves PNG screenshots on a key press. P reads the screen at its current size, and O renders each
 * camera into a 5000 by 2200 texture. One file is written per camera after the cameras are
 * reordered by depth.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class ScreenshotTakerPro : MonoBehaviour {
	public virtual void Update () {
		if(Input.GetKeyDown("p") || Input.GetKeyDown("o")){
			var sizeMore = Input.GetKeyDown("o");
			var x = 5000;
			var y = 2200;
			if(!sizeMore){
				x = Screen.width;
				y = Screen.height;
			}
			Camera[] cameras = FindObjectsOfType (typeof(Camera)) as Camera[];
			int shotNum = 1;
			var cameraList = new List<Camera>(cameras);
			// Moves each camera whose depth is at most that of the current front camera to the
			// front, so the list starts with the lowest-depth camera.
			for (var i = 0; i < cameraList.Count; ++i) {
				var cam1 = cameraList[i];
				if(cam1.depth <= cameraList[0].depth){
					cameraList.Insert(0, cam1);
					cameraList.RemoveAt(i+1);
				}
			}
			cameras = cameraList.ToArray();
			for (var camIndex = 0; camIndex < cameras.Length; ++camIndex) {
				var cam = cameras[camIndex];
				var camTarget = cam.targetTexture;
				RenderTexture tempRT = null;
				if(sizeMore){
					tempRT = new RenderTexture(x, y, 24, RenderTextureFormat.RGB565);
					cam.targetTexture = tempRT;
					cam.Render();
				}
	
				var screenShot = new Texture2D(x, y, TextureFormat.RGB24, false);
				if(sizeMore)
					RenderTexture.active = tempRT;
				// With no render texture active (the P key), this reads from the screen buffer
				// instead.
				screenShot.ReadPixels(new Rect(0, 0, x, y), 0, 0, false); 
				if(sizeMore)
					RenderTexture.active = null;
				cam.targetTexture = camTarget;
				if(sizeMore)
					Destroy (tempRT);
	
				var bytes = screenShot.EncodeToPNG();

				// In the editor, files go into a screenshots folder inside Assets. In a built
				// player, they go into a screenshots folder next to the data folder. The time
				// stamp only has whole seconds, so the shot number keeps files from the same press
				// apart. Either folder is made when it is missing.
				if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor){
					Directory.CreateDirectory(Application.dataPath + "/screenshots");
					File.WriteAllBytes(Application.dataPath + "/screenshots/screen" + DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss") + " " + shotNum + ".png", bytes);
				}else{
					Directory.CreateDirectory(Application.dataPath + "/../screenshots");
					File.WriteAllBytes(Application.dataPath + "/../screenshots/screen" + DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss") + " " + shotNum + ".png", bytes);
				}
				shotNum++;
				DestroyImmediate (screenShot);
			}
		}
	}
}
