/*
 * Builds a chain of plank instances between two local-space points when enabled and destroys them
 * when disabled. Build splits the span into a whole number of equal segments and places each plank
 * at the centre of its segment. Each plank's ConfigurableJoint is linked to the previous plank's
 * rigidbody, so the first plank's joint has no connected body. The last plank gets a second joint
 * at its far end. m_elements tracks the spawned planks so that Clear can remove them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuspensionBridge : JALTAVELMonoBehaviour {
	
	public Vector3 m_leftPos, m_rightPos;
	
	public Transform m_plankPrefab;
	public float m_plankWidth;
	
	protected List <Transform> m_elements = new List<Transform>();
	
	public void OnDisable () {
		Clear();
	}
	
	public void OnEnable()
	{
		Build();
	}
	
	public void Clear()
	{
		foreach (var v in m_elements)
		{
			if (v)
				Destroy(v.gameObject);
		}		
		m_elements.Clear();
	}

	public void Build()
	{
		Clear();
		
		float totalDist = Vector3.Distance(m_leftPos, m_rightPos);
		float plankWidth = m_plankWidth;
		// The count is rounded, so spacing is stretched or squeezed: a span of 10 with a plank
		// width of 3 gives 3 planks spaced about 3.33 apart.
		int numPlanks = Mathf.RoundToInt(totalDist / plankWidth);
		
		if (numPlanks > 0)
		{
			Transform prev = null;
			
			float singlePlankDist = totalDist / numPlanks;

			Vector3 ip = transform.TransformPoint (m_leftPos);
			Vector3 ep = transform.TransformPoint (m_rightPos);

			Vector3 forward = ep - ip;
			
			Vector3 up = Vector3.up;
			Vector3 right = Vector3.Cross(forward, up);
			
			Vector3 upVectorForPipe = Vector3.Cross(right, forward).normalized;
			
			Quaternion segmentRotation = Quaternion.LookRotation(Vector3.forward, upVectorForPipe);
			
			SoftJointLimit linearLimit;
			linearLimit = new SoftJointLimit();
			linearLimit.limit=0;
			linearLimit.spring=1000;
			linearLimit.damper=5;

			// Puts each joint half a segment along local -x, on the edge shared with the previous
			// plank; the extra joint on the last plank uses the opposite edge.
			Vector3 anchor = new Vector3(-singlePlankDist * 0.5f, 0.0f, 0.0f);
			
			for (int i = 0; i < numPlanks; ++i)
			{
				// (i + 0.5) / numPlanks puts plank 0 of 4 at 0.125 of the span, which is the
				// centre of its segment.
				float t = (i + 0.5f) / numPlanks;

				Vector3 desPosition =  transform.TransformPoint (Vector3.Lerp(m_leftPos, m_rightPos, t));

				Transform temp = Instantiate(m_plankPrefab, desPosition, segmentRotation) as Transform;
				temp.name = "Item " + i;
				temp.parent = transform;
			
				ConfigurableJoint joint  = temp.GetComponent<ConfigurableJoint>();
			
				joint.linearLimit = linearLimit;
				joint.anchor = anchor;
			
				if (prev != null)
					joint.connectedBody = prev.rigidbody;
			
				prev = temp;
				
				//This is the last fixated joint.
				if (i == numPlanks-1) 
				{
					//create dynamic joint at last plank.
					ConfigurableJoint nextJoint = temp.gameObject.AddComponent<ConfigurableJoint>();
					nextJoint.anchor= -anchor;
					
					//copy settingf of first joint.
					nextJoint.angularXMotion = joint.angularXMotion;
					nextJoint.angularYMotion = joint.angularYMotion ;
					nextJoint.angularZMotion = joint.angularZMotion;
					nextJoint.linearLimit = joint.linearLimit;
					nextJoint.xMotion =  joint.xMotion;
					nextJoint.yMotion = joint.yMotion;
					nextJoint.zMotion = joint.zMotion;
				}
				
				m_elements.Add(temp);
			}
		}		
	}
	
	public void OnDrawGizmos()
	{
		Vector3 leftPoint = transform.TransformPoint(m_leftPos);
		JALTAVELUtility.DebugDrawCross(leftPoint, 1.0f, Color.red);
		Vector3 rightPoint = transform.TransformPoint(m_rightPos);
		JALTAVELUtility.DebugDrawCross(rightPoint, 1.0f, Color.green);
	}
}
