/*
 * Fills a stat slider with how far one car value sits above a minimum, in units of a range that
 * both come from the UICore script. Main-stat bars refresh every frame from the saved player car.
 * Other bars show whichever car Set was last called with.
 */
using UnityEngine;

[System.Serializable]
public class UIStatBar : MonoBehaviour {
	public StatType StatsType;
	public bool bMainStats;
	public UISlider Slider;

	public virtual void Awake () {
		Slider = (UISlider)transform.GetComponent(typeof(UISlider));
	}

	public virtual void Update () {
		// Bars that are not main stats keep the value from their last Set call.
		if(UICore.UICoreScript && bMainStats)
			Set (UICore.UICoreScript.saveData.PlayerCar);
	}

	/// <summary>
	/// Does nothing until the UICore script exists. StatsType decides which car field is compared
	/// with the matching StatsMin and StatsDelta fields.
	/// </summary>
	public virtual void Set (AbstractPlayerCar CurStats) {
		if(UICore.UICoreScript){
			var value = 0.0f;
			var min = 0.0f;
			var delt = 0.0f;
			if(StatsType == StatType.Speed){
				value = CurStats.MaxSpeed;
				min = UICore.UICoreScript.StatsMin.MaxSpeed;
				delt = UICore.UICoreScript.StatsDelta.MaxSpeed;
			}
			if(StatsType == StatType.Accel){
				value = CurStats.MaxTorque;
				min = UICore.UICoreScript.StatsMin.MaxTorque;
				delt = UICore.UICoreScript.StatsDelta.MaxTorque;
			}
			if(StatsType == StatType.Control){
				value = CurStats.SteerHelperStr;
				min = UICore.UICoreScript.StatsMin.SteerHelperStr;
				delt = UICore.UICoreScript.StatsDelta.SteerHelperStr;
			}
			if(StatsType == StatType.Friction){
				value = CurStats.WheelStiffness;
				min = UICore.UICoreScript.StatsMin.WheelStiffness;
				delt = UICore.UICoreScript.StatsDelta.WheelStiffness;
			}
			if(StatsType == StatType.NBust){
				value = CurStats.NitroBust;
				min = UICore.UICoreScript.StatsMin.NitroBust;
				delt = UICore.UICoreScript.StatsDelta.NitroBust;
			}
			if(StatsType == StatType.NCapacity){
				value = CurStats.NitroCapacity;
				min = UICore.UICoreScript.StatsMin.NitroCapacity;
				delt = UICore.UICoreScript.StatsDelta.NitroCapacity;
			}
			// For example, a max speed of 150 with a minimum of 100 and a delta of 100 gives 0.5,
			// and a value equal to the minimum gives an empty bar.
			Slider.sliderValue = (value-min)/delt;
		}
	}
}
