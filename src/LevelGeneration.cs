using UnityEngine;

/// <summary>
/// Walks a spawner across a grid, placing a room at each step, and stops once it passes minY,
/// showing the exit in the last side room.
/// </summary>
public class LevelGeneration : MonoBehaviour
{
    //A reference to the starting postions
    public Transform[] startingPositions;

    //References to the differnet rooms
    public GameObject[] LRRooms;
    public GameObject[] LRBRooms;
    public GameObject[] LRTRooms;
    public GameObject[] LRTBRooms;
    public GameObject shop;
    public GameObject megaRoom;

    //Navigation (of exit)
    public Transform player;
    public Transform player2;
    private GameObject lastRoom;
    public LayerMask room;

    //keep track of current direction
    // 1 - 2 left to right 1 = right 2 = left
    // 3 - 4 right to left 3 = right 4 = left 
    // 5 bottom to up
    private int direction;

    //Move the room
    public float moveAmount;
    public float startTimeBtwRoom = 0.01f;
    private float timeBtwRoom;

    //Used to calc movement
    public float minX;
    public float maxX;
    public float minY;

    //Map gen over
    public bool stopGen;
    public bool finishedGen;

    //Keep track of going down once
    private int downCounter;

    void Start()
    {
        //Pick a starting position out of the listing
        int randStartingPos = Random.Range(0, startingPositions.Length);
        //Replace the transform.position to that of the selected one
        transform.position = startingPositions[randStartingPos].position;

        //Spawn in a room
        Instantiate(RoomToSpawn(1), transform.position, Quaternion.identity);

        //Move the player to the instance
        player.position = new Vector3(transform.position.x, transform.position.y, -0.3f);

        if (player2 != null)
        {
            // Two separate random picks, so player two's x and y may come from different starting
            // positions.
            Vector3 player2Loc = new Vector3(startingPositions[Random.Range(0, startingPositions.Length)].position.x, startingPositions[Random.Range(0, startingPositions.Length)].position.y, -0.3f);
            player2.position = player2Loc;
        }

        //Give an initial direction
        direction = Random.Range(1, 6);

    }

    private void Update()
    {
        //If time is up and the map gen hasn't been stopped...
        if (timeBtwRoom <= 0 && stopGen == false)
        {
            //Call on Move and reset timer
            Move();
            // One room is placed per timer tick, so generation spreads over several frames;
            // stopGen ends it.
            timeBtwRoom = startTimeBtwRoom;
        }
        //Tick away
        else
        {
            timeBtwRoom -= Time.deltaTime;
        }
    }

    //Return the room a room to spawn depending on the randNum
    public GameObject RoomToSpawn(int roomType)
    {
        if (roomType == 1)
        {
            // Type 1 is left-right only; it is used for the first room.
            return LRRooms[Random.Range(0, LRRooms.Length)];
        }
        else if (roomType == 2)
        {
            return LRTRooms[Random.Range(0, LRTRooms.Length)];
        }
        else if (roomType == 3)
        {
            return LRTBRooms[Random.Range(0, LRTBRooms.Length)];
        }
        else if (roomType == 4)
        {
            // Values 1 to 14: 1-6 give a bottom-open room (6/14), 7-10 a shop (4/14), 11-14 a mega
            // room (4/14).
            var rand = Random.Range(1, 15);
            if (rand < 7)
                return LRBRooms[Random.Range(0, LRBRooms.Length)];
            else if (rand >= 7 && rand < 11)
                return shop;
            else
                return megaRoom;
        }
                        
        //Default
        return LRTBRooms[0];
    }

    //Generate the map
    void Move()
    {
        //Left Right
        if (direction == 1 || direction == 2)
        {
            //If there is room to spare
            if (transform.position.x < maxX)
            {
                //Reset cause not going down
                downCounter = 0;

                //Reposition
                Vector2 newPos = new Vector2(transform.position.x + moveAmount, transform.position.y);
                transform.position = newPos;

                //Pull up a new room
                int num = Random.Range(1, 5);
                Instantiate(RoomToSpawn(num), transform.position, Quaternion.identity);

                //Choose new direction for the nextnum 
                direction = Random.Range(1, 6);

                //Prevent going backwards by accidenty skipping 2
                if (direction == 3)
                {
                    direction = 2;
                }
                //Prevent going backwards by accidenty skipping 4
                else if (direction == 4)
                {
                    direction = 5;
                }
            }
            //if the map has reached it's max x... 
            else
            {
                //..go up for the next room
                direction = 5;
            }
        }
        //Right Left or RightDown LeftDown
        else if (direction == 3 || direction == 4)
        {
            //If there is room to spare
            if (transform.position.x > minX)
            {
                //Reset cause not going down
                downCounter = 0;

                //Reposition
                Vector2 newPos = new Vector2(transform.position.x - moveAmount, transform.position.y);
                transform.position = newPos;

                //Pull up a new room
                int num = Random.Range(1, 5);
                Instantiate(RoomToSpawn(num), transform.position, Quaternion.identity);

                //Choose new direction
                direction = Random.Range(3, 6);
            }
            //if the map has reached it's max x... 
            else
            {
                //..go up for the next room
                direction = 5;
            }
        }
        //Going down
        else if (direction == 5)
        {
            //Add to dowm counter
            downCounter++;

            //If there is room to spare
            if (transform.position.y > minY)
            {
                //Get the current room and if it's not a RightLeftBottomTop or a RightLeftBottom and go down a few times...
                Collider2D roomDetect = Physics2D.OverlapCircle(transform.position, 1, room);
                // Type 3 or 4 already has a bottom opening; any other room is replaced with one
                // that does.
                if (roomDetect.GetComponent<RoomType>().type != 3 && roomDetect.GetComponent<RoomType>().type != 4)
                {
                    // After two or more down-steps in a row, a room open on all four sides (type
                    // 3) is forced so the path also opens upward.
                    if (downCounter >= 2)
                    {
                        //...but not to much
                        roomDetect.GetComponent<RoomType>().RoomDestruction();
                        
                        Instantiate(RoomToSpawn(3), transform.position, Quaternion.identity);
                    }
                    else
                    {
                        //...destroy the room
                        roomDetect.GetComponent<RoomType>().RoomDestruction();

                        //..and spawn a bottom room
                        int num = Random.Range(3, 5);

                        Instantiate(RoomToSpawn(num), transform.position, Quaternion.identity);
                    }
                }

                //After spawning a bottom room, we need to reposition down
                Vector2 newPos = new Vector2(transform.position.x, transform.position.y - moveAmount);
                transform.position = newPos;

                //Spawn in an side room
                int randRoom = Random.Range(2, 4);
                lastRoom = Instantiate(RoomToSpawn(randRoom), transform.position, Quaternion.identity);

                //Pick a new direction to head after going down
                direction = Random.Range(1, 6);
            }
            //IF the map has reached it's min y...
            else
            {
                //...stop the map gen...
                stopGen = true;
                //...and make the exit visible
                lastRoom.transform.Find("Exit").gameObject.SetActive(true);
            }
        }
    }
}
