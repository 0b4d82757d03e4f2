using UnityEngine;

// Locks the GO to a z-value (useful for 2D games inside a 3d world)
public class ZPlaneLock : MonoBehaviour
{
    protected float m_zValue;
    public float m_zOverrideValue = 0.0f;
    public bool m_override = false;
    protected Quaternion m_origRot;

    public bool m_freezeRotation = true;

	void Start()
	{
        m_zValue = transform.position.z;
        m_origRot = transform.rotation;
	}

    void LateUpdate()
	{
        Vector3 pos = transform.position;
        if (m_override)
            pos.z = m_zOverrideValue;
        else
    		pos.z = m_zValue;
        transform.position = pos;

        // Rotation is reset to the Start value every frame, cancelling any physics or animation
        // rotation.
        if (m_freezeRotation)
            transform.rotation = m_origRot;
	}
}
