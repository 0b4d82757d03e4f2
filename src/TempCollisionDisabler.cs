using UnityEngine;
using System.Collections.Generic;

// Disables collision during a short time period. It can be used to ignore the PC's collision after fallen, for instance
public class TempCollisionDisabler : MonoBehaviour
{
	public float m_timeLeft;
	
	/// <summary>
	/// Entries are the colliders whose collision with this collider is suppressed.
	/// </summary>
	protected List<Collider> m_objects = new List<Collider>();

	void Start () {
	
	}
	
	// Used to add object to this collider. 
	public void AddObject(GameObject go)
	{
		// This includes child colliders. Each pair is restored once the timer runs out.
		Collider[] colliders = go.transform.GetComponentsInChildren<Collider>();
		foreach (Collider c0 in colliders)
		{
			Physics.IgnoreCollision(collider, c0);
			m_objects.Add(c0);
		}
	}
	
	// Update is called once per frame during time, to decrease the amount of time left. 
	// When it's over, it revers the collision effect
	void Update () {
		m_timeLeft -= Time.deltaTime;
		if (m_timeLeft <= 0)
		{
			foreach (Collider c0 in m_objects)
			{
				Physics.IgnoreCollision(collider, c0, false);
			}
			
			// Removes only this component, not its GameObject.
			Destroy(this);
		}
	}
}
