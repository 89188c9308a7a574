using UnityEngine;
using EZCameraShake;

/// <summary>
/// Enemy that chases the nearest player in range and explodes on contact, draining mana and
/// dropping loot.
/// </summary>
public class ManaBomb : MonoBehaviour
{
    private GameManager gm;
    private CoOpGameManager cgm;

    public float moveSpeed;
    public GameObject[] drops;

    public float wakeRadius;
    public float distance;
    public LayerMask player;
    public LayerMask world;

    public GameObject particles;

    // Start is called before the first frame update
    void Start()
    {
        // The parent is the moving body; this child's position sets its z to -0.3.
        transform.parent.position = new Vector3(transform.position.x, transform.position.y, -0.3f);
        if (GameObject.Find("Main Camera"))
            gm = GameObject.Find("Main Camera").GetComponent<GameManager>();
        else
            cgm = FindObjectOfType<CoOpGameManager>();
    }

    // Update is called once per frame
    void Update()
    {
        // To let us know if a player is in the area
        Collider2D playerDetect = Physics2D.OverlapCircle(transform.position, distance, player);

        //If the player is in the area...
        if (playerDetect != null)
        {
            //...make chase the player
            Chase(playerDetect.transform);
        }
    }

    //Method allows the bomb to actively chase the close player
    void Chase(Transform player)
    {
        //Calculate the distance from the player to itself
        Vector3 difference = player.position - transform.parent.position;

        //Convert to number magnetude (turning the transform into a number basically)
        float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;

        //Face the player
        transform.parent.rotation = Quaternion.AngleAxis(rotationZ, Vector3.forward);

        //Move towards the player
        transform.parent.position += transform.parent.right * moveSpeed * Time.deltaTime;
    }

    void Loot()
    {
        CameraShaker.Instance.ShakeOnce(3, 1, 0f, 0.15f);
        FindObjectOfType<AudioManager>().Play("EnemyHit");
        if (gm != null)
        {
            gm.enemiesKilled++;
            gm.megaEnemiesKilled++;
        }
        else
        {
            cgm.enemiesKilled++;
            cgm.megaEnemiesKilled++;
        }

        //Get a random number between 0-100
        int rand = Random.Range(0, 101);
        GameObject gold;

        //Spawn in either gold or a health potion
        //Ammo
        if (rand >= 0 && rand <= 30)
        {
            gold = Instantiate(drops[0], transform.position, Quaternion.identity); 
        }
        //Mana Potion
        else if (rand >= 31 && rand <= 60)
        {
            gold = Instantiate(drops[1], transform.position, Quaternion.identity); 
        }
        //Health potion
        else if (rand >= 61 && rand <= 90)
        {
            gold = Instantiate(drops[2], transform.position, Quaternion.identity); 
        }
        else 
            gold = null;

        if (gold != null)
        {
            foreach (BoxCollider2D col in gold.GetComponentsInChildren<BoxCollider2D>())
            {
                col.enabled = true;
            }

            Collider2D wallDetect = Physics2D.OverlapCircle(gold.transform.position, .5f, world);

            // Lifts the drop 0.2 at a time, up to 1 unit, until it clears the wall.
            for (int i = 0; i < 5; i++)
            {
                if (wallDetect != null)
                {
                    gold.transform.position = new Vector2(gold.transform.position.x, gold.transform.position.y + .2f);
                    wallDetect = Physics2D.OverlapCircle(gold.transform.position, .5f, world);
                }
            }
        }
    }

    //When a projectile hits the player...
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            FindObjectOfType<AudioManager>().Play("PlayerHit");
            if (gm != null)
                gm.UpdateManaBar(20);
            else if (collision.name == "Player1")
                cgm.UpdateP1ManaBar(20);
            else
                cgm.UpdateP2ManaBar(20);
            GameObject run = Instantiate(particles, transform.position, Quaternion.identity);
            run.transform.SetParent(null);
            // Destroy takes effect at the end of the frame, so Loot below still runs and spawns at
            // this position; hiding at once stops a second contact this frame.
            transform.parent.gameObject.SetActive(false);
            Destroy(transform.parent.gameObject);
            Destroy(run, 5);
            Loot();

        }
    }
}
