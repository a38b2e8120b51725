/*
 * Pop-up panels that follow the mouse in the GUI camera's space. Each instance registers itself by
 * type as the shared price or stats pop-up and starts hidden. The stats type also resizes its
 * background and shows one, two or three stat bars to match YSize.
 */
using UnityEngine;

[System.Serializable]
public class UIPopUp : MonoBehaviour {
	public PopUpType Type;
	
	public UISprite PriceIco;
	public UISprite LevelIco;
	public Transform Back;
	public UILabel Label;
	public UIStatBar[] StatBars;
	
	public Vector3 PosDelta;
	public float YSizeBase = 16;
	public float YSizeStep = 36;
	
	public int YSize = 3;
	public UISprite[] ColorLines;
	public CarColor PaintColor;
	
	[System.NonSerialized]
	static public UIPopUp PopUpPrice;
	[System.NonSerialized]
	static public UIPopUp PopUpStats;

	public virtual void Awake () {
		if(Type == PopUpType.Price)
			PopUpPrice = this;
		if(Type == PopUpType.Stats)
			PopUpStats = this;
		gameObject.SetActive(false);
	}

	public virtual void Update () {
		if (Type == PopUpType.Stats){
			// Background height grows with each row. With the defaults, YSize 3 gives 3*36+16 =
			// 124.
			var backScale = Back.localScale;
			backScale.y = YSize * YSizeStep + YSizeBase;
			Back.localScale = backScale;
			// Only YSize values 1 to 3 change visibility, and bar 0 is never toggled.
			if(StatBars.Length > 0){
				if(YSize == 3){
					StatBars[1].gameObject.SetActive(true);
					StatBars[2].gameObject.SetActive(true);
				}
				if(YSize == 2){
					StatBars[1].gameObject.SetActive(true);
					StatBars[2].gameObject.SetActive(false);
				}
				if(YSize == 1){
					StatBars[1].gameObject.SetActive(false);
					StatBars[2].gameObject.SetActive(false);
				}
			}
		}
		// Looks up the GUI camera by name every frame, then converts the mouse position into that
		// camera's world space.
		var nguiCamera = (Camera)GameObject.Find("GUICamera").GetComponent(typeof(Camera));
		var v = nguiCamera.ScreenToWorldPoint(Input.mousePosition);
		// Each axis is written back in turn, which places the pop-up at the cursor's world point
		// plus PosDelta.
		var position = transform.position;
		position.x = v.x + PosDelta.x;
		transform.position = position;
		position = transform.position;
		position.y = v.y + PosDelta.y;
		transform.position = position;
		position = transform.position;
		position.z = v.z + PosDelta.z;
		transform.position = position;
	}
}
