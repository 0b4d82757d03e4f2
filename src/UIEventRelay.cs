/*
 * Forwards UI events to an assigned MenuSystem when one is set, and finds UI GameObjects by name
 * through a map built lazily from m_objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEventRelay : MonoBehaviour
{
	public MenuSystem m_menuSystem = null;

	public List<GameObject> m_objects = new List<GameObject> ();



	/// <summary>
	/// Stays null until the first GetUIObject call; later edits to m_objects are not picked up.
	/// </summary>
	protected Dictionary<string, GameObject> m_objectMap = null;

		

	void Start ()
	{
	}
	


	internal void RelayEvent (string eventName, string param1, Object param2, GameObject gameObject)
	{
		if (m_menuSystem) {
			m_menuSystem.UIEvent(eventName, param1, param2, gameObject);
		}
	}

	internal GameObject GetUIObject (string p)
	{
		if (m_objectMap == null)
		{
			this.m_objectMap = new Dictionary<string, GameObject>();
			foreach (GameObject go in this.m_objects)
			{
				if (go != null)
				{
					// With duplicate names, the later list entry wins.
					this.m_objectMap[go.name] = go;
				}
			}
		}

		GameObject g;
		if (this.m_objectMap.TryGetValue (p, out g))
		{
			return g;
		}
		Debug.LogError ("UI Object '" + p + "' not found");
		Debug.DebugBreak ();
		return null;
	}

	internal void OnSliderChange (float newVal)
	{
		if (m_menuSystem) {
			// newVal is unused; the current slider's name is passed as param1.
			m_menuSystem.UIEvent("OnSliderChange", UISlider.current.name, UISlider.current, UISlider.current.gameObject);
		}
	}
}
