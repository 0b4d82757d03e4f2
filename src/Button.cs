/*
 * Moves m_targetObject between two marker poses: the disabled pose while no collider is inside the
 * trigger, the enabled pose otherwise. OnEnable resets it to the disabled pose.
 */
using UnityEngine;

public class Button : MonoBehaviour
{
	public GameObject m_targetObject;
	public GameObject m_targetPosEnabled;
	public GameObject m_targetPosDisabled;
	private int triggerCount;
	
	
	public void OnEnable()
	{
		// Set initial position
		m_targetObject.transform.position = m_targetPosDisabled.transform.position;
		m_targetObject.transform.rotation = m_targetPosDisabled.transform.rotation;
	}
	
	public void OnTriggerEnter(Collider col)
	{
		// A count, not a flag: if two colliders enter and one leaves, the count is 1 and the
		// button stays enabled.
		triggerCount++;
		Trigger(triggerCount);
	}
	
	public void OnTriggerExit(Collider col)
	{
		triggerCount--;
		Trigger(triggerCount);
	}
	
	public void Trigger(int triggerCount)
	{
		if (triggerCount == 0) {
			m_targetObject.transform.position = m_targetPosDisabled.transform.position;
			m_targetObject.transform.rotation = m_targetPosDisabled.transform.rotation;
		}
		else {
			m_targetObject.transform.position = m_targetPosEnabled.transform.position;
			m_targetObject.transform.rotation = m_targetPosEnabled.transform.rotation;
		}
	}
}
