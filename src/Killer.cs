/*
 * Destroys or only deactivates its own object on start: immediately if m_killTimer is not
 * positive, otherwise after that many seconds.
 */
using UnityEngine;

// self destructor
public class Killer : MonoBehaviour 
{
	public float m_killTimer = -1;
	public bool m_justDisable = false;
	
	void Start ()
	{
		if(m_killTimer > 0)
		{
			Invoke("Kill", m_killTimer);
		}
		else
		{
			Kill();
		}
	}	
	
	private void Kill()
	{
		if(m_justDisable)
		{
			gameObject.SetActive(false);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	public void Restart()
	{
		Start();
	}
}
