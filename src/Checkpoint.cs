using UnityEngine;

/// <summary>
/// Trigger that activates itself as the respawn checkpoint when the player enters.
/// </summary>
public class Checkpoint : JALTAVELMonoBehaviour {

	/// <summary>
	/// The area the camera needs to return to this checkpoint when respawning
	/// </summary>
	public CameraArea m_startCameraArea;

	/// <summary>
	/// DEBUG: The player can only respawn here
	/// </summary>
	public bool m_debugStartFromHere = false;
	public Portal m_entryPortal = null;
	
	protected LevelBlock m_levelBlock;
	/// <summary>
	/// Set from outside; nothing here assigns it.
	/// </summary>
	public LevelBlock levelBlock
	{
		get{ return m_levelBlock; }
		set{ m_levelBlock = value; }
	}
	
	protected int m_id;
	public int id
	{
		get{ return m_id; }
		set{ m_id = value; }
	}
	
	/// <summary>
	/// In the editor, draws a red line to the camera area when the object is selected.
	/// </summary>
	public void OnDrawGizmosSelected()
	{
		if (m_startCameraArea)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine(transform.position,m_startCameraArea.transform.position);
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			gameManager.ActivateCheckpoint(this);
		}
	}

}
