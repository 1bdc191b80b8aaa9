/*
 * Deactivates its own GameObject as soon as it starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIMobileLinks : MonoBehaviour {

    void Start() {
        gameObject.SetActive(false);
    }
}
