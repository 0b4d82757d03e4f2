/*
 * Destroys its object at start with a chance of probability percent, so 50 means about half.
 */
using UnityEngine;

public class RandomOn : MonoBehaviour {
	public int probability = 50;
	
	void Start()
	{
		if (Random.value < probability * 0.01f)
		{
			Destroy(gameObject);
		}
	}
}
