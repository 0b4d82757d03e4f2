/*
 * Base for components adjusted after level generation; ApplyFilter does nothing unless overridden.
 */
using UnityEngine;

public class PostGeneratorProcessor : JALTAVELMonoBehaviour {
	public virtual void ApplyFilter (bool staticProb) {}
}
