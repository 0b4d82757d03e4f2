/*
 * Builds a minimal chapter level in memory: three block templates with connectors and pickups,
 * level data whose one zone lists those blocks, a camera template, and a runner whose Character
 * fields point at effect templates. The templates, the level data and the runner are each built
 * while inactive and switched on only once filled in. Touch later drives the runner's trigger by
 * sending a message to a named object.
 */
using System;
using UnityEngine;

/// <summary>
/// The few blank objects a chapter scene holds for a zone: level data with one zone of three
/// blocks (start with a checkpoint; a crystal, a key and a hazard; the end portal), the camera
/// prefab and the runner tagged Player.
/// </summary>
public class ChapterScene
{
	public Character character;
	public LevelData level;
	public Transform templates;

	/// <summary>
	/// Setting the parent keeps the world position, so the local position is written afterwards to
	/// make pos relative to the parent.
	/// </summary>
	static Transform Child(Transform parent, string name, Vector3 pos, params Type[] comps)
	{
		GameObject go = new GameObject(name, comps);
		go.transform.parent = parent;
		go.transform.localPosition = pos;
		return go.transform;
	}

	/// <summary>
	/// The block's hash id is its own name, and its Out connector sits length units along local x
	/// from In, e.g. 20 for Run and 10 for Start and End.
	/// </summary>
	Transform Block(string name, string tag, float length)
	{
		Transform b = Child(templates, name, Vector3.zero, typeof(LevelBlock));
		b.gameObject.tag = tag;
		LevelBlock lb = b.GetComponent<LevelBlock>();
		lb.m_hashId = name;
		lb.m_input = Child(b, "In", Vector3.zero, typeof(BlockConnector));
		lb.m_output = Child(b, "Out", new Vector3(length, 0, 0), typeof(BlockConnector));
		return b;
	}

	public ChapterScene()
	{
		// Deactivated before any child is added, so every template below is created inactive in
		// the hierarchy.
		templates = new GameObject("Templates").transform;
		templates.gameObject.SetActive(false);
		Transform start = Block("Start", "LevelBlockStart", 10);
		Child(start, "Checkpoint", new Vector3(2, 1, 0), typeof(Checkpoint), typeof(BoxCollider));
		Transform run = Block("Run", "Untagged", 20);
		Child(run, "Crystal", new Vector3(5, 1, 0), typeof(Crystal), typeof(SphereCollider)).GetComponent<Crystal>().m_value = 1;
		Child(run, "Key", new Vector3(10, 1, 0), typeof(KeyCollectible), typeof(SphereCollider));
		Child(run, "Spikes", new Vector3(15, 0, 0), typeof(Hazard), typeof(BoxCollider)).GetComponent<Hazard>().m_damageType = DamageType.Oil;
		Transform end = Block("End", "LevelBlockEnd", 10);
		Portal portal = Child(end, "Exit", new Vector3(5, 1, 0), typeof(Portal), typeof(BoxCollider)).GetComponent<Portal>();
		portal.m_triggerLevelCompleted = true;
		portal.m_delayBeforeLevelComplete = 0.5f;

		GameObject level = new GameObject("LevelData");
		// Kept inactive until the default zone, camera prefab and zone entries are set, and
		// activated at the end of this block.
		level.SetActive(false);
		LevelData ld = this.level = level.AddComponent<LevelData>();
		ld.m_defaultZone = "zone1";
		ld.m_cameraPrefab = Child(templates, "Camera", Vector3.zero, typeof(Camera), typeof(FollowingCamera));
		ld.m_cameraPrefab.tag = "MainCamera";
		ZoneData zd = Child(level.transform, "Zone1", Vector3.zero, typeof(ZoneData)).GetComponent<ZoneData>();
		// Its id matches m_defaultZone set above.
		zd.data = new ZoneDataContainer { m_id = "zone1", m_MinBlocks = 1, m_MaxBlocks = 1 };
		foreach (Transform b in new[] { start, run, end })
			zd.data.m_probabilities.Add(new BlockProbality { blockName = b.name, block = b });
		level.SetActive(true);

		GameObject player = new GameObject("Runner", typeof(Rigidbody), typeof(CapsuleCollider));
		player.tag = "Player";
		// Inactive while its Character fields are assigned, and activated once they are all set.
		player.SetActive(false);
		character = player.AddComponent<Character>();
		character.m_jumpVelocityCurve = new AnimationCurve();
		character.m_MeshPrefab = Child(templates, "Mesh", Vector3.zero, typeof(Animation));
		Transform shield = Child(templates, "Shield", Vector3.zero, typeof(MeshRenderer), typeof(Shield));
		Child(shield, "Plane", Vector3.zero, typeof(MeshRenderer));
		character.m_shieldPrefab = shield;
		character.m_effectFoot = Child(templates, "Foot", Vector3.zero, typeof(MeshRenderer));
		character.m_effectNormalCollision = Child(templates, "Hit", Vector3.zero, typeof(ParticleEmitter));
		character.m_effectHardCollision = Child(templates, "HardHit", Vector3.zero, typeof(ParticleEmitter));
		player.SetActive(true);
	}

	/// <summary>The runner touches an object of the generated level, as the physics trigger reports it.</summary>
	public void Touch(string name, string message = "OnTriggerEnter")
	{
		// GameObject.Find gives null when no object has that name, and the SendMessage call then
		// throws a NullReferenceException.
		GameObject.Find(name).SendMessage(message, character.collider);
	}
}
