/*
 * Drives an enemy that sleeps until a player-layer collider comes within wakeRadius. It then swaps
 * the parent sprite, spawns egg particles once, and from then on chases any player within
 * distance. Chase turns the parent toward the target and moves it forward each frame. Touching a
 * player costs that player one health, destroys the eye with particles and calls Loot, which
 * counts the kill, rolls a drop and lifts the drop out of world geometry.
 */
using UnityEngine;

public class Eye : MonoBehaviour
{
    public float moveSpeed;
    [SerializeField]
    private Sprite wakeSprite;

    private GameManager gm;
    private CoOpGameManager cgm;

    public GameObject[] drops;

    public float wakeRadius;
    public float distance;
    public LayerMask player;
    public LayerMask world;
    public GameObject particles;

    private bool spawnedEggParticles;
    public GameObject eggParticles;

    private void Start()
    {
        transform.parent.position = new Vector3(transform.position.x, transform.position.y, -0.3f);
        if (GameObject.Find("Main Camera") != null)
        {
            gm = GameObject.Find("Main Camera").GetComponent<GameManager>();
        }
        else
        {
            cgm = FindObjectOfType<CoOpGameManager>();
        }
    }

    private void Update()
    {
        Collider2D playerCheckCol;

        // spawnedEggParticles also serves as the awake flag: the search radius is wakeRadius
        // before waking and distance after it.
        if (!spawnedEggParticles)
        {
            playerCheckCol = Physics2D.OverlapCircle(transform.position, wakeRadius, player);
        }
        else
        {
            playerCheckCol = Physics2D.OverlapCircle(transform.position, distance, player);
        }

        if (playerCheckCol != null)
        {          
            // Chasing starts in the same frame as waking, and no movement happens in any frame
            // without a player in range.
            Chase(playerCheckCol.transform);

            if (!spawnedEggParticles)
            {
                GameObject eggParticleObj = Instantiate(eggParticles, transform.position, Quaternion.identity);
                eggParticleObj.transform.SetParent(null);
                Destroy(eggParticleObj, 5f);

                GetComponentInParent<SpriteRenderer>().sprite = wakeSprite;
                
                spawnedEggParticles = true;
            }
        }
    }

    private void Chase(Transform player)
    {
        // Atan2 gives the heading in degrees about z. With dir (0, 1) the angle is 90, so the
        // parent's right axis points up, and the move below heads toward the player at moveSpeed
        // units per second.
        Vector3 dir = player.position - transform.parent.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        transform.parent.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

        transform.parent.position += transform.parent.right * moveSpeed * Time.deltaTime;
    }

    private void Loot()
    {       
        EZCameraShake.CameraShaker.Instance.ShakeOnce(3f, 1f, 0, 0.2f);
        FindObjectOfType<AudioManager>().Play("EnemyHit");

        if (gm != null)
        {
            gm.enemiesKilled += 1;
        }
        else
        {
            cgm.enemiesKilled += 1;
        }
        GameObject lootObj;
        // The roll gives rand 0 to 100: 0-30, 31-60 and 61-90 pick drops[0], drops[1] and
        // drops[2], and 91-100 drops nothing.
        int rand = Random.Range(0, 101);

        if (rand >= 0 && rand <= 30)
        {
            lootObj = Instantiate(drops[0], transform.position, Quaternion.identity);
        }
        else if (rand >= 31 && rand <= 60)
        {
            lootObj = Instantiate(drops[1], transform.position, Quaternion.identity);
        }
        else if (rand >= 61 && rand <= 90)
        {
            lootObj = Instantiate(drops[2], transform.position, Quaternion.identity);
        }
        else
        {
            lootObj = null;
        }

        if(lootObj != null)
        {
            BoxCollider2D[] myCol = lootObj.GetComponentsInChildren<BoxCollider2D>();
            foreach (BoxCollider2D collider in myCol)
            {
                collider.enabled = true;
            }

            // A drop that starts inside world geometry is raised 0.2 at a time, up to 1.0 unit,
            // until it clears.
            Collider2D worldCheckCol = Physics2D.OverlapCircle(lootObj.transform.position, 0.5f, world);
            // Once the drop is clear, the remaining passes do nothing; a drop still overlapping
            // after 1.0 units stays where it is.
            for (int i = 0; i < 5; i++)
            {
                if (worldCheckCol != null)
                {
                    lootObj.transform.position = new Vector2(lootObj.transform.position.x, lootObj.transform.position.y + 0.2f);
                    worldCheckCol = Physics2D.OverlapCircle(lootObj.transform.position, 0.5f, world);
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Any Player-tagged contact kills the eye outright, because it has no health count. In
        // co-op, the collider named "Player1" is hurt and any other counts as player two.
        if (collision.tag == "Player")
        {
            FindObjectOfType<AudioManager>().Play("PlayerHit");
            if (gm != null)
            {
                gm.health -= 1;
                gm.UpdateHealth();
            }
            else
            {
                if (collision.name == "Player1")
                {
                    cgm.p1health -= 1;
                    cgm.UpdateP1Health();
                }
                else
                {
                    cgm.p2health -= 1;
                    cgm.UpdateP2Health();
                }
            }

            GameObject particleObj = Instantiate(particles, transform.position, Quaternion.identity);
            particleObj.transform.SetParent(null);
            // Destroy is deferred to the end of the frame, so Loot below can still read
            // transform.position; hiding at once stops a second contact this frame.
            transform.parent.gameObject.SetActive(false);
            Destroy(transform.parent.gameObject);
            Destroy(particleObj, 5f);
            Loot();
        }
    }
}
