using UnityEngine;
using AnimationOrTween;

/// <summary>
/// A menu button: hands its click to the menu through the UI scene's UIEventRelay, naming the
/// event by functionName (the button's name when empty) with an optional string and object.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Button Message Ex")]
public class UIButtonMessageEx : MonoBehaviour
{
	public Trigger trigger = Trigger.OnClick;
	public string functionName;
	public string param;
	public Object paramObject;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
			Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && (trigger == Trigger.OnPress || (isPressed ? trigger == Trigger.OnPressTrue : trigger == Trigger.OnPressFalse)))
			Send();
	}

	void Send()
	{
		UIEventRelay relay = NGUITools.FindInParents<UIEventRelay>(gameObject);
		if (relay == null)
			relay = GameManager.GetInstance().menuSystem.uiInstance;
		relay.RelayEvent(string.IsNullOrEmpty(functionName) ? name : functionName, param, paramObject, gameObject);
	}
}
