/*
 * Shows smoothed frame statistics: an averaged FPS, the share of recent frames in the 60, 30 and
 * 15 fps bands, and the share of frames that ran 0, 1, 2 or 3+ FixedUpdate steps. FixedUpdate
 * counts physics steps, and each LateUpdate snapshots and resets that count, so one frame's figure
 * covers the fixed steps since the previous LateUpdate.
 */
using UnityEngine;

public class FPSDebugger : MonoBehaviour {

	protected int m_fixedUpdates=0;
	protected int m_fixedUpdatesRecorded=0;
	protected float m_averageDeltaTime=0.0f;
	
	protected float m_fps60group=0.0f;
	protected float m_fps30group=0.0f;
	protected float m_fps15group=0.0f;

	protected float m_fu0group=0.0f;
	protected float m_fu1group=0.0f;
	protected float m_fu2group=0.0f;
	protected float m_fu3group=0.0f;


	void FixedUpdate()
	{
		m_fixedUpdates++;
	}

	void LateUpdate()
	{
		m_fixedUpdatesRecorded = m_fixedUpdates;
		m_fixedUpdates = 0;

		// When the average is under a tenth of this frame's delta, including the initial 0, it
		// snaps to the delta instead of easing up from far below.
		if (m_averageDeltaTime < (0.1f * Time.deltaTime))
		{
			m_averageDeltaTime = Time.deltaTime;
		}
		else
		{
			// Lerp with t equal to deltaTime gives exponential smoothing over roughly one second;
			// at 60 fps each frame moves the average about 1.7% toward the new sample.
			m_averageDeltaTime = Mathf.Lerp(m_averageDeltaTime, Time.deltaTime, Time.deltaTime);
		}
		
		float a60 = 0.0f;
		float a30 = 0.0f;
		float a15 = 0.0f;
		// A frame under 1/60 s counts in the 60 band, one under 1/30 s in the 30 band, and slower
		// frames in the 15 band. Exactly one band gets 1 each frame, so the three averages tend
		// toward fractions summing to about 1.
		if (Time.deltaTime < (1.0f/60.0f))
		{
			a60 = 1.0f;
		}
		else if (Time.deltaTime < (1.0f/30.0f))
		{
			a30 = 1.0f;
		}
		else
		{
			a15 = 1.0f;
		}
		
		m_fps60group = Mathf.Lerp(m_fps60group, a60, Time.deltaTime);
		m_fps30group = Mathf.Lerp(m_fps30group, a30, Time.deltaTime);
		m_fps15group = Mathf.Lerp(m_fps15group, a15, Time.deltaTime);

		float am0 = 0.0f;
		float am1 = 0.0f;
		float am2 = 0.0f;
		float am3 = 0.0f;
		// Same one-hot smoothing as the fps bands, bucketed by how many fixed steps the frame ran.
		if (m_fixedUpdatesRecorded <= 0)
		{
			am0 = 1.0f;
		}
		else if (m_fixedUpdatesRecorded <= 1)
		{
			am1 = 1.0f;
		}
		else if (m_fixedUpdatesRecorded <= 2)
		{
			am2 = 1.0f;
		}
		else
		{
			am3 = 1.0f;
		}
		m_fu0group = Mathf.Lerp(m_fu0group, am0, Time.deltaTime);
		m_fu1group = Mathf.Lerp(m_fu1group, am1, Time.deltaTime);
		m_fu2group = Mathf.Lerp(m_fu2group, am2, Time.deltaTime);
		m_fu3group = Mathf.Lerp(m_fu3group, am3, Time.deltaTime);

	}

	void OnGUI()
	{
		GUILayout.Label("FPS "+(string.Format("{0:000.0}", 1.0f / m_averageDeltaTime)));
		// Band shares appear as whole percentages padded to three digits, so 0.734 is shown as
		// 073.
		GUILayout.Label("FPS 60 "+(string.Format("{0:000}", (int)(m_fps60group * 100.0f))));
		GUILayout.Label("FPS 30 "+(string.Format("{0:000}", (int)(m_fps30group * 100.0f))));
		GUILayout.Label("FPS 15 "+(string.Format("{0:000}", (int)(m_fps15group * 100.0f))));
		GUILayout.Label("FU 0  "+(string.Format("{0:000}", (int)(m_fu0group * 100.0f))));
		GUILayout.Label("FU 1  "+(string.Format("{0:000}", (int)(m_fu1group * 100.0f))));
		GUILayout.Label("FU 2  "+(string.Format("{0:000}", (int)(m_fu2group * 100.0f))));
		GUILayout.Label("FU 3+ "+(string.Format("{0:000}", (int)(m_fu3group * 100.0f))));
	}
}
