/*
 * When a Player-tagged collider touches it, reports the pickup and a happy character event with
 * its probability to the game manager; HandlePickupEffect spawns the pooled pickup effect here.
 */
using UnityEngine;

public class Collectible : JALTAVELMonoBehaviour {

	public Transform PickUpEffect;
	public float m_CharacterVOProbability = 0.5f;
	public SoundObject m_sound = null;


	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			gameManager.NotifyCollectibleCollected(this);
			gameManager.NotifyEvent("PlayCharacterHappy", m_CharacterVOProbability);
		}
	}
	
	public void HandlePickupEffect()
	{
		if (PickUpEffect)
		{
			ObjectPool pool = ObjectPool.GetPool(PickUpEffect);
			pool.InstantiatePooled(transform.position, transform.rotation);
		}
	}

}
