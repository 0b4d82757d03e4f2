using UnityEngine;

public class TriggerAnimation : JALTAVELMonoBehaviour 
{
	public GameObject m_Target;
    public string m_AnimName;		
	public string[] m_MultiAnimations;
	public float m_AnimStartTime;
	public bool PauseAtExit;
    private bool m_Triggered;
	public bool m_TriggerOnce = true;
	
	
	/// <summary>
	/// The chance is a percentage from 0 to 100. Exactly 100 skips the random roll.
	/// </summary>
	[HideInInspector] public float m_triggerProbabilityOnEasy = 100f; // % percent to trigger the animation on easy mode
	[HideInInspector] public float m_triggerProbabilityOnNormal = 100f;   // % percent to trigger the animation on normal mode
	[HideInInspector] public float m_triggerProbabilityOnHard = 100f;   // % percent to trigger the animation on hard mode
	/// <summary>
	/// A negative value means it copies the hard-mode probability at the first trigger.
	/// </summary>
	[HideInInspector] public float m_triggerProbabilityOnTournament = -1f; // % percent to trigger the animation on tournament mode
	
    void Start () {
        
    }
	
    void Update () {
    }
	
	void OnTriggerEnter(Collider col)
	{
		
		if (col.gameObject.tag == "Player" && !m_Triggered)
		{	
			EnsureProperSettings();
			// Set before the probability roll, so a failed roll still uses up a one-shot trigger.
			if (m_TriggerOnce)
				m_Triggered = true;

			// calculate probability
			float probability = 100f;
			if(currentMapZone!=null) 
			{
				switch(currentMapZone.difficulty) 
				{
					case MapZoneDifficulty.Easy:
						probability = m_triggerProbabilityOnEasy;
						break;
					case MapZoneDifficulty.Normal:
						probability = m_triggerProbabilityOnNormal;
						break;
					case MapZoneDifficulty.Hard:
						probability = m_triggerProbabilityOnHard;
						break;
					case MapZoneDifficulty.Tournament:
						probability = m_triggerProbabilityOnTournament;
						break;
				}
			}
			// proceed if 100% OR the probability decide to show the animations.
			if( probability==100f || Random.value * 100 <= probability )
			{
				// Animate playing animation with a reference of particular animation name. 
				// This keeps the list synchronized with the animations available
		        PlayAnimation playAnimation = m_Target.GetComponent<PlayAnimation>();
				if (!string.IsNullOrEmpty(m_AnimName))
				{
					playAnimation.Animate(m_AnimName, m_AnimStartTime);
				}
				// m_MultiAnimations must not be null here.
				if (m_MultiAnimations.Length > 0)
				{
					playAnimation.MultiAnimate(m_MultiAnimations); 
				}
			}
		}//if
	}//OnTriggerEnter
	
	void OnTriggerExit(Collider col)
	{
		if (col.gameObject.tag == "Player" && PauseAtExit)
		{
			PlayAnimation playAnimation = m_Target.GetComponent<PlayAnimation>();
			playAnimation.StopAnimation();
		}
	}
	
	
    public void EnsureProperSettings()
	{
		// default tournament probability to be same as run hard
		if (m_triggerProbabilityOnTournament < 0f)
			m_triggerProbabilityOnTournament = m_triggerProbabilityOnHard;
	}
}
