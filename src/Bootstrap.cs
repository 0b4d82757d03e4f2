/*
 * Records launch time and a static ready flag on Start, then fetches the GameManager instance 0.05
 * seconds later.
 */
using UnityEngine;

public class Bootstrap : MonoBehaviour {

	public static float launchTime = 0.0f;
	public static bool bootStrapped = false;

	void Start () {
		launchTime = Time.realtimeSinceStartup;
		bootStrapped = true;
		Invoke("BootstrapFunc", 0.05f);
	}

	void BootstrapFunc()
	{
		GameManager gm = GameManager.GetInstance();
	}

}
