/*
 * Garage part button that registers itself with UICore on Start and tints its three color strips
 * from the car's paint. It reports its active state to UICore either directly through Active or
 * one frame later through the UpdateSlot coroutine. Hovering shows the shared stats popup, filled
 * per action type from CarSettings.
 */
using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Garage part button.
/// </summary>
[ExecuteInEditMode]
[Serializable]
public class UIButtonGarage : MonoBehaviour {
	/// <summary>
	/// Reported to UICore together with transform.name, so the GameObject name identifies the slot.
	/// </summary>
	public bool isActive;
	public GAType ActionType;
	public AbstractPlayerCar CarSettings;
	public UISprite[] ColorLines;

	public virtual void  Start(){
		if (UICore.UICoreScript)
			UICore.UICoreScript.AddGarageButton(this);
		// Any non-empty array must hold at least three sprites, since indices 0 to 2 are always
		// written.
		if (ColorLines.Length > 0){	
			ColorLines[0].color = CarSettings.PaintColor.Color1;
			ColorLines[1].color = CarSettings.PaintColor.Color2;
			ColorLines[2].color = CarSettings.PaintColor.Color3;
		}
	}

	public virtual IEnumerator  UpdateSlot (){
		// Waits one frame before reporting the slot state to UICore.
		yield return null;
		if (UICore.UICoreScript)
			UICore.UICoreScript.UpdateGarageSlot(isActive, transform.name);
	}

	public virtual void Active(bool  state){
		isActive = state;
		if (UICore.UICoreScript){
			UICore.UICoreScript.UpdateGarageSlot(isActive, transform.name);
			// Only activation refreshes the player car; deactivation just updates the slot.
			if (isActive)
				UICore.UICoreScript.UpdatePlayerCar();
		}
	}

	public virtual void  OnMouseOver (){
		// Paint and color buttons get no popup; every other action type shows it and fills it
		// below.
		if (UIPopUp.PopUpStats && ActionType != GAType.SetPaint && ActionType != GAType.SetColor){
			UIPopUp.PopUpStats.gameObject.SetActive(true);
			if (ActionType == GAType.SetCar){
				UIPopUp.PopUpStats.Label.text = "Speed:\\n" + "Acceleration:\\n" + "Controls:";
				UIPopUp.PopUpStats.YSize = 3;
				UIPopUp.PopUpStats.StatBars[0].StatsType = StatType.Speed;
				UIPopUp.PopUpStats.StatBars[1].StatsType = StatType.Accel;
				UIPopUp.PopUpStats.StatBars[2].StatsType = StatType.Control;
			}
			if (ActionType == GAType.SetBase){
				UIPopUp.PopUpStats.Label.text = "Speed:\\n" + "Acceleration:";
				UIPopUp.PopUpStats.YSize = 2;
				UIPopUp.PopUpStats.StatBars[0].StatsType = StatType.Speed;
				UIPopUp.PopUpStats.StatBars[1].StatsType = StatType.Accel;
			}
			if (ActionType == GAType.SetWheels){
				UIPopUp.PopUpStats.Label.text = "Controls:\\n" + "Friction:";
				UIPopUp.PopUpStats.YSize = 2;
				UIPopUp.PopUpStats.StatBars[0].StatsType = StatType.Control;
				UIPopUp.PopUpStats.StatBars[1].StatsType = StatType.Friction;
			}
			if (ActionType == GAType.SetNitro){
				UIPopUp.PopUpStats.Label.text = "Bust:\\n" + "Capacity:";
				UIPopUp.PopUpStats.YSize = 2;
				UIPopUp.PopUpStats.StatBars[0].StatsType = StatType.NBust;
				UIPopUp.PopUpStats.StatBars[1].StatsType = StatType.NCapacity;
			}
			// All three bars are always set, so StatBars needs three entries; for two-row types
			// the third bar keeps the stat type left from the previous hover.
			UIPopUp.PopUpStats.StatBars[0].Set(CarSettings);
			UIPopUp.PopUpStats.StatBars[1].Set(CarSettings);
			UIPopUp.PopUpStats.StatBars[2].Set(CarSettings);
		}
	}

	public virtual void  OnMouseExit (){
		if (UIPopUp.PopUpStats)
			UIPopUp.PopUpStats.gameObject.SetActive(false);
	}
}
