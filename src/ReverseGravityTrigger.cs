/*
 * Registers itself on characters entering the trigger and clears the registration on exit. It
 * doubles the glow's scale on entry and restores the scale recorded in Start on exit.
 */
using UnityEngine;

public class ReverseGravityTrigger : JALTAVELMonoBehaviour {

    public float m_characterVOPropabilityHappy;
    public float m_characterVOPropabilityDanger;
    public bool m_normalToReverse = true;
    public bool m_reverseToNormal = true;
    public Transform m_Glow;
    /// <summary>
    /// Replaced in Start by the glow's own scale, so exit restores the authored size.
    /// </summary>
    private Vector3 m_GlowDefaultScale =  new Vector3 (0f, 0f, 0f);

    public void Start() {
        if (m_Glow != null) {
            m_GlowDefaultScale = m_Glow.localScale;
        }
    }


    public void OnTriggerEnter(Collider col) {
        if (col.gameObject.tag == "Player" || col.gameObject.tag == "Box") {
            Character chr = col.gameObject.GetComponent<Character>();
            // The newest trigger entered replaces any earlier registration.
            chr.SetReverseGravityTrigger(this);
            if (m_Glow != null) {
                m_Glow.localScale = m_Glow.localScale * 2f;
            }
        }
    }

    public void OnTriggerExit(Collider col) {
        if (col.gameObject.tag == "Player" || col.gameObject.tag == "Box") {
            Character chr = col.gameObject.GetComponent<Character>();
            // Clears the registration only if this trigger still holds it, so leaving an older
            // overlapping trigger does not cancel a newer one.
            if (chr.reverseGravityTrigger == this)
                chr.SetReverseGravityTrigger(null);
            if (m_Glow != null) {
                m_Glow.localScale = m_GlowDefaultScale;
            }
        }
    }
}
