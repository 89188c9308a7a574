using UnityEngine;
using EZCameraShake;

public class ShakeOnTrigger : MonoBehaviour {

    CameraShakeInstance _shakeInstance;

    void Start () {
        _shakeInstance = CameraShaker.Instance.StartShake(2f, 15f, 2f);
        // An instant fade-out makes it start silent, so it only appears once a player enters.
        _shakeInstance.StartFadeOut(0);
        // Kept when it fades out, so each entry can fade it in again.
        _shakeInstance.DeleteOnInactive = false;
    }

    void OnTriggerEnter (Collider c) {
        if(c.CompareTag("Player"))
            _shakeInstance.StartFadeIn(1f);
        
    }

    void OnTriggerExit(Collider c) {
        if(c.CompareTag("Player"))
            _shakeInstance.StartFadeOut(3f);
        
    }
}
