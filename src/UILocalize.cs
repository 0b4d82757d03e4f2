/*
 * Sets a label's text, or a sprite's name, from Localization.instance, looked up by key or else by
 * the object's name. It runs at Start, on later enables, and from OnLocalize when the language
 * differs from the one last applied.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Localize")]
[RequireComponent(typeof(UIWidget))]
public class UILocalize : MonoBehaviour
{
	public string key;

	string mLanguage;
	bool mStarted = false;

	void OnLocalize (Localization loc)
	{
		if (mLanguage != loc.currentLanguage)
			Localize();
	}

	void OnEnable ()
	{
		if (mStarted && Localization.instance != null)
			Localize();
	}

	void Start ()
	{
		mStarted = true;
		if (Localization.instance != null)
			Localize();
	}

	public void Localize ()
	{
		Localization loc = Localization.instance;

		UIWidget w = GetComponent<UIWidget>();
		UILabel lbl = w as UILabel;
		UISprite sp = w as UISprite;

		// On the first run, an empty key is taken from the label's current text, so that text
		// becomes the lookup key.
		if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null)
			key = lbl.text;

		string val = string.IsNullOrEmpty(key) ? loc.Get(w.name) : loc.Get(key);

		if (lbl != null)
		{
			lbl.text = val;
		}
		else if (sp != null)
		{
			sp.spriteName = val;
			sp.MakePixelPerfect();
		}
		mLanguage = loc.currentLanguage;
	}
}
