/*
 * Scales a plane parented to a camera from the camera's field of view and aspect and from the
 * plane's local z distance, with a 5% margin.
 */
using UnityEngine;

// Resizes a plane to full-screen (in Perspective mode)
public class ZPlaneStretch : MonoBehaviour
{
	public bool m_strech = false;
	
	// Use this for initialization
	void Start ()
	{
		UpdateScale();
	}
	
	void LateUpdate()
	{
		UpdateScale();
	}
	
	void UpdateScale()
	{
		// transform.parent must carry a Camera.
		Camera camera = transform.parent.camera;	// parent = camera
		
		const float ANGLE_TO_RAD = 2 * Mathf.PI / 360.0f;
		const float FOV_MULT = 1.05f;

		// The view height at unit distance is 2·tan(fov/2), here times 1.05: a 60° field gives
		// about 1.21 per unit of distance.
		float heightN = Mathf.Tan(ANGLE_TO_RAD * camera.fieldOfView / 2.0f) * 2 * FOV_MULT;
		float aspectRatio = camera.aspect;
		
		float heightS =  heightN;
		// With m_strech set, the x scale widens to height × aspect; otherwise x keeps the height
		// and y is divided by the aspect.
		if(m_strech)
		{
			heightN *= aspectRatio;
		}
		else
		{
			heightS /= aspectRatio;
		}		
		
		transform.localScale = new Vector3(
			heightN * transform.localPosition.z,
			heightS * transform.localPosition.z,
			1);
	}
}
