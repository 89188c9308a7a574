/*
 * Fills its spot with a random room once level generation has stopped, if no room already covers
 * the spot.
 */
using UnityEngine;

public class SpawnRooms : MonoBehaviour
{
    public LayerMask room;

    public LevelGeneration levelGen;

    void Update()
    {
        //each room is a target room spawner
        if(Physics2D.OverlapCircle(transform.position, 1f, room) == null)
        {
            if (levelGen.stopGen)
            {
                // Picks a room type from 1 to 4, then the spawner removes itself and marks
                // generation as finished.
                int randRoom = Random.Range(1, 5);
                Instantiate(levelGen.RoomToSpawn(randRoom), transform.position, Quaternion.identity);
                Destroy(gameObject);
                levelGen.finishedGen = true;
            }
        }
    }

}
