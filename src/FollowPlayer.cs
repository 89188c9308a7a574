/*
 * Keeps this object at the target's x and y plus fixed offsets every frame, leaving its own z
 * unchanged. With no target assigned, it uses the first object tagged Player.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
    public Transform playerTransform;
    public float xOffset;
    public float yOffset;

    private void Start()
    {
        if (playerTransform == null)
        {
            playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
        }
    }

    private void LateUpdate()
    {
        if(playerTransform != null)
        {
            Vector3 pos = transform.position;
            pos.x = playerTransform.position.x;
            pos.y = playerTransform.position.y;
            pos.x += xOffset;
            pos.y += yOffset;
            transform.position = pos;
        }
    }
}
