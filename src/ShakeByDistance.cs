/*
 * Starts one continuous camera shake and rescales it every frame by how close Player is.
 */
using UnityEngine;
using EZCameraShake;

public class ShakeByDistance : MonoBehaviour {
    
    public GameObject Player;
    public float Distance = 10f;
    
    CameraShakeInstance _shakeInstance;

    void Start() {
        _shakeInstance = CameraShaker.Instance.StartShake(2f, 14f, 0f);
    }

    void Update() {
        
        float distance = Vector3.Distance(Player.transform.position, transform.position);
        // Full at zero distance, none at Distance or beyond: 5 units away with Distance 10 gives 1
        // - 0.5 = 0.5.
        _shakeInstance.ScaleMagnitude = 1f - Mathf.Clamp01(distance / Distance);
    }
}
