/*
 * Reloads the currently loaded scene when a Player-tagged object collides with this one.
 */
using UnityEngine;

public class ReloadScript : MonoBehaviour {
    public string m_reloadScene;

    void OnCollisionEnter(Collision col) {
        if (col.collider.gameObject.tag == "Player") {
            Application.LoadLevel(Application.loadedLevelName);
        }
    }
}
