/*
 * Race selection button that binds its race settings to its GameObject name, shows the best saved
 * cup for that race, and on click hands the race to UICore. Hovering shows a prize popup for
 * multi-race entries. In the editor, gizmo lines link the button to each tier's active prize
 * objects.
 */
using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Race button.
/// </summary>
[Serializable]
public class UIButtonRace : MonoBehaviour {
	public AbstractRace  CurRaceSettings;
	/// <summary>
	/// Place 4 or higher hides the cup; places 1 to 3 pick a cup sprite.
	/// </summary>
	public int CurentPlace = 4;
	public bool isActive;
	public UISprite CupSprite;
	public bool Updated = false;

   	public virtual void  Awake (){
		Transform temp = transform.Find("Cup");
		if (temp)
			CupSprite = (UISprite)temp.GetComponent(typeof(UISprite));
		// Tags the race with the button name, which UpdateSlot uses to match saved race slots.
		CurRaceSettings.TransformName = transform.name;
	}

	public virtual void  OnDrawGizmos (){
		// Yellow, blue and red lines mark the Price1, Price2 and Price3 objects.
		foreach (GameObject priceObj in CurRaceSettings.Price1)
			if (priceObj.activeInHierarchy)
			Debug.DrawLine(priceObj.transform.position, transform.position, Color.yellow);
		foreach (GameObject priceObj in CurRaceSettings.Price2)
			if (priceObj.activeInHierarchy)
			Debug.DrawLine(priceObj.transform.position, transform.position, Color.blue);
		foreach (GameObject priceObj in CurRaceSettings.Price3)
			if (priceObj.activeInHierarchy)
			Debug.DrawLine(priceObj.transform.position, transform.position, Color.red);
	}

	public virtual void  OnEnable (){}

	public virtual IEnumerator  UpdateSlot (){
		yield return null;
		if (UICore.UICoreScript){
			for (int i = 0; i < UICore.UICoreScript.saveData.RaceSlots.Length; i++){
				if (UICore.UICoreScript.saveData.RaceSlots[i].TransformName == transform.name)
					if (UICore.UICoreScript.saveData.RaceSlots[i].CurentPlace < CurentPlace)
						CurentPlace = UICore.UICoreScript.saveData.RaceSlots[i].CurentPlace;
			}
			UICore.UICoreScript.UpdateRaceSlot(CurentPlace, transform.name);
			if (CupSprite){
				if (CurentPlace > 3)
					CupSprite.enabled = false;
				else
					CupSprite.enabled = true;
				if (CurentPlace == 3)
					CupSprite.spriteName = "ico_price3sm";
				if (CurentPlace == 2)
					CupSprite.spriteName = "ico_price2sm";
				if (CurentPlace == 1)
					CupSprite.spriteName = "ico_price1sm";
			}
		}
	}

	public virtual void  OnMouseUp (){
		// Hides the hover popup before the race is set.
		if (UIPopUp.PopUpPrice)
			UIPopUp.PopUpPrice.gameObject.SetActive(false);
		if (UICore.UICoreScript)
			UICore.UICoreScript.SetRace(CurRaceSettings);
	}

	public virtual void  OnMouseOver (){
		// Single races and races with an empty PopupIco show no popup.
		if (!CurRaceSettings.bSingleRace && CurRaceSettings.PopupIco != string.Empty && UIPopUp.PopUpPrice){
			UIPopUp.PopUpPrice.gameObject.SetActive(true);
			UIPopUp.PopUpPrice.PriceIco.spriteName = CurRaceSettings.PopupIco;
			UIPopUp.PopUpPrice.LevelIco.spriteName = CurRaceSettings.Track;
		}
	}

	public virtual void  OnMouseExit (){
		if (UIPopUp.PopUpPrice)
			UIPopUp.PopUpPrice.gameObject.SetActive(false);
	}
}
