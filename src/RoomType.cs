/*
 * Holds a room's numeric type and lets other code destroy the room.
 */
using UnityEngine;

public class RoomType : MonoBehaviour
{
    public int type;

    public void RoomDestruction()
    {
        Destroy(gameObject);
    }
}
