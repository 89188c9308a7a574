/*
 * Runs an enemy that loses one health per hit, either when a Player-tagged collider touches it or,
 * with shootRays set, when one of three upward rays finds the player layer. Each hit starts Flash,
 * which blinks the parent sprite and holds cantLoseHealth for 1.2 seconds so one contact counts
 * once. At zero health the parent is destroyed with particles, and Update calls Loot to count the
 * kill on whichever manager Start found and to roll a drop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    public int health = 1;

    private GameManager gm;
    private CoOpGameManager cgm;

    public GameObject[] drops;

    public float distance;
    public LayerMask player;
    public GameObject particles;

    public bool shootRays;

    private bool cantLoseHealth;
    private bool droppedLoot;

    private void Start()
    {
        // Moves the parent to z = -0.3, taking x and y from this child.
        transform.parent.position = new Vector3(transform.position.x, transform.position.y, -0.3f);
        // If a "Main Camera" object exists, its GameManager is used; otherwise the co-op manager
        // is used, and later code tests gm for null to choose between them.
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
        if (shootRays)
        {
            // The rays start at x - 0.25, x and x + 0.25.
            ShootRay(-0.25f);
            ShootRay(0f);
            ShootRay(0.25f);
        }

        // ShootRay runs before this check in the same call, so a ray kill reaches Loot here before
        // the deactivated parent is destroyed at frame end. Loot needs health to land on exactly
        // 0, and droppedLoot stops a second drop.
        if (health == 0 && !droppedLoot)
        {
            Loot();
            droppedLoot = true;
        }
    }

    private void ShootRay(float offset)
    {
        RaycastHit2D rayHit = Physics2D.Raycast(new Vector2(transform.position.x + offset, transform.position.y), Vector2.up, distance, player);
        Debug.DrawLine(transform.position, new Vector2(transform.position.x + offset, transform.position.y + distance), Color.red);

        if (rayHit.collider != null && !cantLoseHealth)
        {
            health -= 1;
            StartCoroutine(Flash());

            if (health <= 0)
            {
                GameObject particleObj = Instantiate(particles, transform.position, Quaternion.identity);
                particleObj.transform.SetParent(null);
                Destroy(particleObj, 5f);
                transform.parent.gameObject.SetActive(false);
                Destroy(transform.parent.gameObject);
            }
            cantLoseHealth = true;
        }
    }

    private void Loot()
    {
        EZCameraShake.CameraShaker.Instance.ShakeOnce(3f, 1f, 0, 0.2f);

        if (gm != null)
        {
            gm.enemiesKilled += 1;
        }
        else
        {
            cgm.enemiesKilled += 1;
        }
        GameObject lootObj;
        // Integer Random.Range excludes its upper bound, so rand is 0 to 100: 31 values give
        // drops[0], 30 give drops[1], 30 give drops[2], and 91 to 100 give nothing. For example,
        // rand 45 picks drops[1]. drops needs at least three entries.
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

        if (lootObj != null)
        {
            BoxCollider2D[] myCol = lootObj.GetComponentsInChildren<BoxCollider2D>();
            foreach (BoxCollider2D collider in myCol)
            {
                collider.enabled = true;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // In co-op, the collider named "Player1" loses health and any other player collider counts
        // as player two.
        if(collision.tag == "Player" && !cantLoseHealth)
        {
            if (gm != null)
            {
                gm.health -= 1;
                gm.UpdateHealth();
            }
            else
            {
                if(collision.name == "Player1")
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
            health -= 1;

            if(health <= 0 && !cantLoseHealth)
            {
                GameObject particleObj = Instantiate(particles, transform.position, Quaternion.identity);
                particleObj.transform.SetParent(null);
                Destroy(transform.parent.gameObject);
                Destroy(particleObj, 5f);
            }

            StartCoroutine(Flash());
            cantLoseHealth = true;
        }
    }

    IEnumerator Flash()
    {
        EZCameraShake.CameraShaker.Instance.ShakeOnce(3f, 1f, 0, 0.2f);
        FindObjectOfType<AudioManager>().Play("PlayerHit");
        bool onOff = false;
        cantLoseHealth = true;
        // Six steps of 0.2 seconds hide, show, hide, show, hide and show the sprite, so it ends
        // visible.
        for (int i = 1; i < 7; i++)
        {
            if (onOff == true)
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
