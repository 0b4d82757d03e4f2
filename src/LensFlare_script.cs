/*
 * Each late update sets the LensFlare's brightness from the curve at elapsed time over Lifetime,
 * scaled by MaxBrightness, and can destroy the object after Lifetime.
 */
using UnityEngine;

public class LensFlare_script : MonoBehaviour {
	
	public float Lifetime = 1.5f;
	public AnimationCurve curve;
	public float MaxBrightness = 2f;
	
	public bool destroy;
	private LensFlare flare;
	private float t;
	private float lt;
	private float st;
	
	protected void Start ()
	{
		flare = (LensFlare)GetComponent( typeof(LensFlare) );
		if(destroy)
			Destroy(gameObject, Lifetime );
		
		st = Time.time;
	}
	
	protected void LateUpdate ()
	{
		t = Time.time;
		lt = t - st;
		// Curve time runs from 0 to 1 over Lifetime, so 0.75 s into 1.5 s samples 0.5.
		flare.brightness = curve.Evaluate(lt / Lifetime) * MaxBrightness;
	}
}
