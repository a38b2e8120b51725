// Stand-in for the NGUI kit: labels, sprites and sliders keep what the game gives them, and a
// checkbox with a radio group reports its changes through a function name.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}

public class UISprite : MonoBehaviour
{
	public Color color = Color.white;
	public string spriteName = "";
}

public class UISlider : MonoBehaviour
{
	public float sliderValue;
}

/// <summary>
/// A checkbox: Set changes its state, first unchecking the other checkboxes of its radio group
/// when it is checked, and sends FunctionName with the new state to its own object. A click checks it.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public bool Checked;
	public Transform RadioGroup;
	public string FunctionName = "OnActivate";

	public void Set(bool state)
	{
		if (state == Checked) return;
		if (state && RadioGroup) Uncheck(RadioGroup);
		Checked = state;
		gameObject.SendMessage(FunctionName, state, SendMessageOptions.DontRequireReceiver);
	}

	void Uncheck(Transform parent)
	{
		foreach (Transform child in parent)
		{
			var box = (UICheckbox)child.GetComponent(typeof(UICheckbox));
			if (box && box != this && box.RadioGroup == RadioGroup) box.Set(false);
			Uncheck(child);
		}
	}

	void OnClick() => Set(true);
}
