using UnityEngine;

/// <summary>
/// This script, when attached to a checkbox, will automatically save its state when it changes thereby allowing it to persist between restarts.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Saved Option")]
public class UISavedOption : MonoBehaviour
{
	public string keyName;

	/// <summary>
	/// Falls back to the object name, so same-named objects without keyName share one saved value.
	/// </summary>
	string key { get { return string.IsNullOrEmpty(keyName) ? "NGUI State: " + name : keyName; } }

	void OnEnable ()
	{
		// If the player prefs have a stored value, let's use it.
		string value = PlayerPrefs.GetString(key);
		
		// No stored value leaves the checkboxes as they are.
		if (!string.IsNullOrEmpty(value))
		{
			UICheckbox cb = GetComponent<UICheckbox>();
			
			if (cb != null)
			{
				cb.isChecked = (value == "true"); 
			}
			else
			{
				UICheckbox[] checkboxes = GetComponentsInChildren<UICheckbox>();

				for (int i=0, imax=checkboxes.Length; i<imax; ++i)
				{
					UICheckbox cbox = checkboxes[i];
					// Removed before adding so repeated enables keep a single handler per
					// checkbox.
					UIEventListener.Get(cbox.gameObject).onClick -= Save;
					cbox.isChecked = (cbox.name == value);
					Debug.Log(value);
					UIEventListener.Get(cbox.gameObject).onClick += Save;
				}
			}
		}
	}

	/// <summary>
	/// Save the state when this object gets disabled.
	/// </summary>

	void OnDisable () { Save(null); }

	/// <summary>
	/// Save the state.
	/// </summary>

	void Save (GameObject go)
	{
		UICheckbox cb = GetComponent<UICheckbox>();
		
		if (cb != null)
		{
			PlayerPrefs.SetString(key, cb.isChecked ? "true" : "false");
		}
		else
		{
			UICheckbox[] checkboxes = GetComponentsInChildren<UICheckbox>();

			for (int i=0, imax=checkboxes.Length; i<imax; ++i)
			{
				UICheckbox cbox = checkboxes[i];

				if (cbox.isChecked)
				{
					// A group stores the first checked child's name, which restore matches by
					// name; if none is checked, the old value stays.
					PlayerPrefs.SetString(key, cbox.name); 
					break;
				}
			}
		}
	}
}
