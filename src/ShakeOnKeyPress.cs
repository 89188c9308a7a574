/*
 * Fires a one-off camera shake with the configured magnitude, roughness and fade-out on each left
 * shift press.
 */
using UnityEngine;

public class ShakeOnKeyPress : MonoBehaviour {
    public float Magnitude = 2f;
    public float Roughness = 10f;
    public float FadeOutTime = 5f;

	void Update () {
        if(Input.GetKeyDown(KeyCode.LeftShift)) {
            EZCameraShake.CameraShaker.Instance.ShakeOnce(Magnitude, Roughness, 0f, FadeOutTime);
        }
    }
}
