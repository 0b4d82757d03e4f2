using UnityEngine;
using System.Collections;

public class TutorialFinger : MonoBehaviour {
	
	public bool m_hold;
	
	protected bool m_shouldHide;
	protected bool m_shouldShow;

	protected UILabel m_ingameTextTutorial;
	
	public UILabel ingameTextTutorial { set { m_ingameTextTutorial = value; } }
	
	// Use this for initialization
	public void Start () {
		StartCoroutine(Animate());
	}
	
	/// <summary>
	/// Waits for the first frame and the show-length delay, then waits for Show or Hide. Hide at
	/// any point ends by destroying the tutorial.
	/// </summary>
	private IEnumerator Animate()
	{
		animation.Play("TouchHand_prepare");
		// Wait for a frame!
		yield return null;
		
		if (m_shouldHide)
		{
			DestroyTutorial();
			yield break;
		}
		
		// This waits for the show clip's length, even though only the prepare clip is playing.
		yield return new WaitForSeconds (animation["TouchHand_show"].length);
		// now, we should not continue showing the finger until the user tap the screen
		while (!m_shouldShow && !m_shouldHide)
			yield return null;

		// She shall never show again
		if (m_shouldHide)
		{
			DestroyTutorial();
			yield break;
		}
		
		// Animate the finger
		animation.Play ("TouchHand_show");
		
		// Also animate the tutorial text
		Locale locale = Locale.GetInstance();
		if (m_hold)
			m_ingameTextTutorial.text = locale.GetText("ID_TUTORIAL_TOUCH_HOLD");
		else
			m_ingameTextTutorial.text = locale.GetText("ID_TUTORIAL_TOUCH");

		m_ingameTextTutorial.gameObject.SetActive (true);
		// Tween group 1 shows the text and group 2 hides it.
		UITweener.BeginGroup(m_ingameTextTutorial.gameObject, 1);
		
		yield return new WaitForSeconds (animation["TouchHand_show"].length);
		
		while (!m_shouldHide)
			yield return null;
			
		animation.Play ("TouchHand_hide");
		UITweener.BeginGroup(m_ingameTextTutorial.gameObject, 2);
		yield return new WaitForSeconds (animation["TouchHand_hide"].length);
		
		DestroyTutorial();
	}

	/// <summary>
	/// The label must be assigned through ingameTextTutorial before this runs. Destroy takes effect
	/// at the end of the frame, so the label is still reachable.
	/// </summary>
	internal void DestroyTutorial ()
	{
		Destroy(gameObject);
		m_ingameTextTutorial.gameObject.SetActive(false);
	}
	
	internal void Hide ()
	{
		m_shouldHide = true;
	}
	
	internal void Show (bool hold)
	{
		m_shouldShow = true;
		m_hold = hold;
	}

}
