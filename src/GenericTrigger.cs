/*
 * Turns the player entering or leaving this trigger collider into a named gameManager event, with
 * an optional float or object parameter.
 */
using UnityEngine;

public class GenericTrigger: JALTAVELMonoBehaviour
{
	[HideInInspector]
	public string m_eventEnter = string.Empty;
	
	[HideInInspector]
	public string m_eventExit = string.Empty;
	
	/// <summary>
	/// With m_TriggerOnce set, enter and exit each fire at most once, and each is tracked
	/// separately.
	/// </summary>
	public bool m_TriggerOnce = true;
	private bool m_triggeredEnter = false;
	private bool m_triggeredExit  = false;
	
	public enum ParamType
	{
		None,
		Float,
		Object,
	};
	
	public ParamType m_paramType = ParamType.None;
	public Object m_objectParam = null;
	public float m_floatParam = 0;
	
	public Transform m_referenceTransform = null;
	
	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.tag == "Player")
		{
			if (!m_TriggerOnce || !m_triggeredEnter)
			{
				if (!string.IsNullOrEmpty(m_eventEnter))
				{
					// The flag is set only when an event name exists, so an empty name never uses
					// up the single shot.
					m_triggeredEnter = true;
					SendEvent(m_eventEnter);
				}
			}	
		}
	}
	
	void OnTriggerExit(Collider col)
	{
		if (col.gameObject.tag == "Player")
		{
			if (!m_TriggerOnce || !m_triggeredExit)
			{
				if (!string.IsNullOrEmpty(m_eventExit))
				{
					m_triggeredExit = true;
					SendEvent(m_eventExit);
				}
			}	
		}
	}
	
	void SendEvent(string eventName)
	{
		object param = null;
		if(m_paramType == ParamType.Float)
			param = m_floatParam;
		else if(m_paramType == ParamType.Object)
			param = m_objectParam;
		
		// When a reference transform is assigned, it is reported as the sender instead of this
		// trigger's own transform.
		Transform sender = m_referenceTransform ? m_referenceTransform : transform;
		gameManager.NotifyEvent(eventName, param, sender);
	}
}
