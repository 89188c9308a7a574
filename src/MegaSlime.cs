/*
 * Runs a boss slime with a two-slot health display that loses health when a player comes within
 * distance and when a player touches its trigger, which also costs that player one health. Each
 * hit starts Flash, which blinks the sprite and blocks further hits for about two seconds through
 * the cantLoseHealth flag shared by Update, OnTriggerEnter2D and Flash. At zero health the parent
 * object is destroyed, and Update drops one random loot item once. While a player is within
 * spawnDistance, one minion is spawned each time a player enters that range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZCameraShake;

public class MegaSlime : MonoBehaviour
{
    private GameManager gm;
    private CoOpGameManager cgm;

    public int health = 1;
    public GameObject[] drops;

    public float distance;
    public float spawnDistance;
    public LayerMask player;

    public GameObject particles;
    public GameObject minion;
    public GameObject healthSprite;
    public GameObject healthGreySprite;
    public Transform healthParent;

    /// <summary>
    /// Set by each hit and cleared only at the end of Flash, so hits land at most once per blink
    /// cycle.
    /// </summary>
    private bool cantLoseHealth;
    private bool droppedLoot;

    private bool spawningEnemies;

    // Start is called before the first frame update
    void Start()
    {
        transform.parent.position = new Vector3(transform.position.x, transform.position.y, -0.3f);
        if (GameObject.Find("Main Camera"))
            gm = GameObject.Find("Main Camera").GetComponent<GameManager>();
        else
            cgm = FindObjectOfType<CoOpGameManager>();

        AddHealthSprites();
    }

    void AddHealthSprites()
    {
        // Old icons are removed before rebuilding, so the bar shows two icons: with health 1, slot
        // 1 is full and slot 2 is grey.
        for (int i = 0; i < healthParent.childCount; i++)
        {
            Destroy(healthParent.GetChild(i).gameObject);
        }
        for (int i = 1; i < 3; i++)
        {
            if (i <= health)
                Instantiate(healthSprite, healthParent);
            else
                Instantiate(healthGreySprite, healthParent);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // To let us know if a player is in the area
        Collider2D playerDetect = Physics2D.OverlapCircle(transform.position, distance, player);

        //If the player is in the area...
        if (playerDetect != null)
        {
            if (!cantLoseHealth)
            {
                health--;
                AddHealthSprites();    
                StartCoroutine(Flash());
                // Destroy is deferred to the end of the frame, so the loot check below still runs
                // in this same Update.
                if (health <= 0)
                {
                    GameObject run = Instantiate(particles, transform.position, Quaternion.identity);
                    run.transform.SetParent(null);
                    Destroy(run, 5);
                    transform.parent.gameObject.SetActive(false);
                    Destroy(transform.parent.gameObject);
                }
                cantLoseHealth = true;
            }            
        }

        // Health must be exactly zero, and droppedLoot stops a second drop on later frames.
        if (health == 0 && !droppedLoot)
        {
            Loot();
            droppedLoot = true;
        }

        Collider2D spawnDetect = Physics2D.OverlapCircle(transform.position, spawnDistance, player);

        if (spawnDetect != null)
        {
            // spawningEnemies stays true while a player remains in range, so only one minion
            // spawns until the player leaves and comes back.
            if (!spawningEnemies)
            {
                StartCoroutine(SpawnEnemies());
                spawningEnemies = true;
            }
        }
        else
        {
            StopCoroutine(SpawnEnemies());
            spawningEnemies = false;
        }

    }

    void Loot()
    {
        CameraShaker.Instance.ShakeOnce(3, 1, 0f, 0.2f);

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

        GameObject gold;
        // Random.Range with integers excludes the upper bound, so any element of drops can be
        // picked.
        int randIndex = Random.Range(0, drops.Length);
        //Spawn in either gold or a health potion
        gold = Instantiate(drops[randIndex], transform.position, Quaternion.identity); 
        if (gold != null)
        {
            foreach (BoxCollider2D col in gold.GetComponentsInChildren<BoxCollider2D>())
            {
                col.enabled = true;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player" && !cantLoseHealth)
        {
            // In co-op the touching player is told apart by object name, and any other player
            // counts as player 2; both health displays are refreshed.
            if (cgm != null)
            {
                if (collision.name == "Player1")
                {
                    cgm.p1health--;
                }
                else
                {
                    cgm.p2health--;
                }
                cgm.UpdateP1Health();
                cgm.UpdateP2Health();
            }
            else
            {
                gm.health--;
                gm.UpdateHealth();
            }
            health--;
            AddHealthSprites();
            if (health <= 0 && !cantLoseHealth)
            {
                GameObject run = Instantiate(particles, transform.position, Quaternion.identity);
                run.transform.SetParent(null);
                Destroy(transform.parent.gameObject);
                Destroy(run, 5);
            }
            
            StartCoroutine(Flash());
            cantLoseHealth = true;
        }
    }

    IEnumerator SpawnEnemies()
    {
        GameObject gold = Instantiate(minion, transform.position, Quaternion.identity).gameObject; 
        yield return new WaitForSeconds(4f);
    }

    IEnumerator Flash()
    {        
        CameraShaker.Instance.ShakeOnce(3, 1, 0f, 0.2f);
        FindObjectOfType<AudioManager>().Play("PlayerHit");
        bool onOff = false;
        cantLoseHealth = true;
        // Ten steps of 0.2 seconds, starting hidden and alternating, so the sprite ends visible
        // after two seconds.
        for(int i = 1; i < 11; i++)
        {
            if (onOff)
            {
                GetComponentInParent<SpriteRenderer>().enabled = onOff;
                onOff = false;
            }
            else
            {
                GetComponentInParent<SpriteRenderer>().enabled = onOff;
                onOff = true;
            }
            yield return new WaitForSeconds(0.2f);
        }
        cantLoseHealth = false;

    }
}
