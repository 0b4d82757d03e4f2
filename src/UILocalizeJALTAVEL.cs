/*
 * Sets a label's text, or a sprite's name and then its pixel-perfect size, from
 * locale.GetText(key) at Start and on each later enable; nothing changes while locale is null.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Localize JALTAVEL")]
[RequireComponent(typeof(UIWidget))]
public class UILocalizeJALTAVEL : JALTAVELMonoBehaviour
{
	public string key;

	bool mStarted = false;

	void OnLocalize ()
	{
		UIWidget w = GetComponent<UIWidget>();
		UILabel lbl = w as UILabel;
		UISprite sp = w as UISprite;

		if (locale != null)
		{
			string val = locale.GetText(key);

			if (lbl != null)
			{
				lbl.text = val;
			}
			else if (sp != null)
			{
				sp.spriteName = val;
				sp.MakePixelPerfect();
			}
		}
	}

	void OnEnable ()
	{
		if (mStarted)
			OnLocalize();
	}

	void Start ()
	{
		mStarted = true;
		OnLocalize();
	}
}
