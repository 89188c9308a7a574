/*
 * Runs a ceiling-hung enemy that holds a random bait item and grabs players. Start moves the
 * parent to the ceiling found by an upward raycast, picks the single-player or co-op game manager,
 * and spawns the bait frozen with its colliders off. Each frame, losing the ceiling kills the
 * monster: the bait falls, any held player is freed and the kill is counted. Touching a player
 * starts a coroutine that holds them two seconds, costs one health, drops the bait and destroys
 * the monster.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CeilingMonster : MonoBehaviour
{
    GameManager gm;
    CoOpGameManager cgm;

    public GameObject[] drops;
    public Transform baitPos;

    public float distance;
    public LayerMask walls;

    public GameObject particles;
    GameObject bait;
    // The player held by the grab, let go if the monster dies first.
    Collider2D grabbed;

    void Start()
    {
        // The parent, not this object, is placed at the hit point; z -0.3 sets its depth.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up, distance + 5, walls);
        transform.parent.position = new Vector3(hit.point.x, hit.point.y, -0.3f);

        // A camera named Main Camera marks single-player; otherwise the co-op manager is used, and
        // later code chooses between them by testing gm for null.
        if (GameObject.Find("Main Camera") != null)
        {
            gm = GameObject.Find("Main Camera").GetComponent<GameManager>();
        }
        else
        {
            cgm = FindObjectOfType<CoOpGameManager>();
        }        

        bait = Instantiate(drops[Random.Range(0, drops.Length)], baitPos.position, Quaternion.identity);
        // Kinematic and with every child box collider off, the bait hangs in place and can't be
        // picked up until the monster releases it.
        bait.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;

        BoxCollider2D[] colliders = bait.GetComponentsInChildren<BoxCollider2D>();
        foreach (BoxCollider2D col in colliders)
        {
            col.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing on the walls mask within distance + 1 above means the monster has lost its
        // ceiling and dies this frame.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up, distance + 1, walls);
        Debug.DrawLine(transform.position, new Vector2(transform.position.x, transform.position.y + distance - 1), Color.red);

        if (hit.collider == null)
        {
            GameObject particle = Instantiate(particles, transform.position, Quaternion.identity);
            particle.transform.SetParent(null);
     
            BoxCollider2D[] colliders = bait.GetComponentsInChildren<BoxCollider2D>();
            foreach (BoxCollider2D col in colliders)
            {
                col.enabled = true;
            }

            if(gm != null)
            {
                gm.enemiesKilled++;
            }
            else
            {
                cgm.enemiesKilled++;
            }           

            Destroy(particle, 5);

            // Deactivated at once because Destroy below only takes effect after the frame, so no
            // further trigger or Update runs on the dying monster.
            transform.parent.gameObject.SetActive(false);
            bait.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;

            // The grab coroutine stops with the monster, so a held player is released here.
            if (grabbed != null)
            {
                // Undoes the hold applied in DisablePlayer: movement back on and FreezeRotation in
                // place of FreezePosition.
                SetCanMove(grabbed, true);
                grabbed.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            }

            Destroy(transform.parent.gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Every player contact counts both a kill and a mega kill and starts a grab; the monster
        // is only destroyed when the coroutine finishes.
        if(collision.tag == "Player")
        {
            // Shake camera
            EZCameraShake.CameraShaker.Instance.ShakeOnce(3f, 1f, 0f, 0.15f);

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

            StartCoroutine(DisablePlayer(collision));
        }
    }

    // Each kind of player holds canMove on its own movement script.
    void SetCanMove(Collider2D player, bool canMove)
    {
        // A set gm means single-player with one PlayerMovement; in co-op the name Player1 picks
        // Player1Movement and any other name is treated as player 2.
        if (gm != null)
            player.GetComponent<PlayerMovement>().canMove = canMove;
        else if (player.name == "Player1")
            player.GetComponent<Player1Movement>().canMove = canMove;
        else
            player.GetComponent<Player2Movement>().canMove = canMove;
    }

    IEnumerator DisablePlayer(Collider2D player)
    {
        // Stored so Update can free this player if the monster dies during the wait.
        grabbed = player;
        SetCanMove(player, false);
        player.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition;

        // Two-second hold; if the monster is destroyed meanwhile the coroutine stops and nothing
        // after this runs.
        yield return new WaitForSeconds(2);

        player.transform.rotation = Quaternion.identity;

        FindObjectOfType<AudioManager>().Play("PlayerHit");
       
        if (gm != null)
        {
            gm.health--;
            gm.UpdateHealth();
        }
        else
        {
            if(player.name == "Player1")
            {
                cgm.p1health--;
                cgm.UpdateP1Health();
            }
            else
            {
                cgm.p2health--;
                cgm.UpdateP2Health();
            }
        }

        SetCanMove(player, true);

        BoxCollider2D[] colliders = bait.GetComponentsInChildren<BoxCollider2D>();
        foreach (BoxCollider2D col in colliders)
        {
            col.enabled = true;
        }

        FindObjectOfType<AudioManager>().Play("EnemyHit");

        bait.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        player.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        
        GameObject particle = Instantiate(particles, transform.position, Quaternion.identity);
        particle.transform.SetParent(null);

        // Destroying the parent also removes this object and its script.
        Destroy(transform.parent.gameObject);
        Destroy(particle, 5);
    }
}
