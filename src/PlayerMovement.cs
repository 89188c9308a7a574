/*
 * Reads single-player input each frame and turns it into shopping, item pickup and drop, tile
 * blasting, ladder climbing, running and jumping. Update does the raycasts and overlap checks and
 * stores horizontalMove, jump and the climbing state. FixedUpdate hands these to the
 * CharacterController2D and then clears jump, so each press is used once. Tile blasting runs
 * through the Explode coroutine, with canJump doubling as a lock that blocks jumps and repeat
 * blasts until it ends. Talisman flags are read from the inventory every frame to set run speed
 * and jump force.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class PlayerMovement : MonoBehaviour
{
    public CharacterController2D controller;
    public InventoryManager im;
    public Animator animator;

    public GameObject walkParticles;
    public GameObject brickParticles;

    public AudioManager am;
    public GameManager gm;
    Rigidbody2D rb;

    float inputVertical;

    public float distance;
    /// <summary>
    /// Multiplied into the horizontal axis, so full input gives 0.3, or 0.4 with the run talisman.
    /// </summary>
    public float runSpeed = 0.3f;

    public LayerMask ladder;
    public LayerMask explodable;
    public LayerMask shop;
    public LayerMask items;

    [SerializeField] private GameObject eKey;
    [SerializeField] private GameObject bKey;

    /// <summary>
    /// Cleared while a blast is in progress and set back at the end of Explode.
    /// </summary>
    bool canJump = true;

    public bool canMove = true;
    public int manaCost;

    bool isClimbing = false;
    float horizontalMove = 0f;

    bool jump = false;
    bool wallJump;

    private void Start()
    {
        gm = GameObject.Find("Main Camera").GetComponent<GameManager>();
        rb = GetComponent<Rigidbody2D>();
    }

    public void UpdateMoveSpeed(bool runTalisman)
    {
        //sets how fast players can run
        if (runTalisman)
        {
            runSpeed = 0.4f;
        }
        else
        {
            runSpeed = 0.3f;
        }
    }

    void Update()
    {
        // Shop tables are found by a ray cast upward, of length distance, on the shop layer.
        RaycastHit2D hitShop = Physics2D.Raycast(transform.position, Vector2.up, distance, shop);
        if(hitShop.collider != null)
        {
            //allows player to buy item from the shop
            Debug.DrawLine(transform.position, new Vector2(transform.position.x, transform.position.y + distance - 0.5f), Color.red);
            Table table = hitShop.collider.GetComponentInParent<Table>();
            bKey.SetActive(true);
            if(Input.GetButtonDown("Purchase") && gm.money >= table.cost)
            {
                // A fresh copy of the table's item prefab is spawned at the player, and all of its
                // box colliders are switched on.
                GameObject itemToGet = Instantiate(table.item, transform.position, Quaternion.identity);
                BoxCollider2D[] bc = itemToGet.GetComponentsInChildren<BoxCollider2D>();
                foreach(BoxCollider2D b in bc)
                {
                    b.enabled = true;
                }
                // The cost is taken by adding a negative amount of coins.
                gm.AddCoins(-table.cost);
                Destroy(table.transform.GetChild(0).gameObject);
                Destroy(table.transform.GetChild(1).gameObject);
                Destroy(table.transform.GetChild(2).gameObject);
            }
        }
        else
        {
            bKey.SetActive(false);
        }
        // Any collider on the items layer within 2 units counts as in reach; the item added to the
        // inventory is that collider's parent object.
        Collider2D hitItem = Physics2D.OverlapCircle(transform.position, 2f, items);
        if(hitItem != null)
        {
            Debug.DrawLine(transform.position, hitItem.transform.position);
            eKey.SetActive(true);
            if (Input.GetButtonDown("Pickup"))
            {
                am.Play("Pickup");
                im.AddToInventory(hitItem.transform.parent.gameObject);
                Destroy(hitItem.transform.parent.gameObject, 0.1f);
            }
        }
        else
        {
            eKey.SetActive(false);
        }
        if (Input.GetButtonDown("Drop"))
        {
            am.Play("Drop");
            im.DropItem();
        }
        // The blast ray points down and reaches one unit further than the shop and ladder rays.
        RaycastHit2D hitExplode = Physics2D.Raycast(transform.position, Vector2.down, distance + 1f, explodable);
        //Destroys tile based on player input
        if (hitExplode.collider != null && gm.mana >= manaCost)
        {
            Debug.DrawLine(gameObject.transform.position, hitExplode.point, Color.green);
            if (Input.GetButtonDown("Attack"))
            {
                // A blast only starts on the ground, off walls, and when no blast is already
                // running.
                if (canJump && !animator.GetBool("IsJumping") && !animator.GetBool("IsOnWall"))
                {
                    canJump = false;
                    animator.SetBool("Explode", true);
                    StartCoroutine(Explode(hitExplode));
                }
            }
        }

        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.up, distance, ladder);
        if (hit.collider != null)
        {
            //Allows the player to climb up ladders
            if (Input.GetButtonDown("Vertical"))
            {
                isClimbing = true;
                animator.SetBool("IsJumping", false);
                animator.SetBool("IsOnWall", false);
            }
        }
        else
        {
            isClimbing = false;
        }
        // While climbing, gravity is off and vertical speed is input × runSpeed × 10, e.g. 1 × 0.3
        // × 10 = 3 units per second upward.
        if(isClimbing)
        {
            inputVertical = Input.GetAxisRaw("Vertical");
            rb.velocity = new Vector2(rb.velocity.x, inputVertical * runSpeed * 10f);
            rb.gravityScale = 0f;
        }
        else
        {
            rb.gravityScale = 1f;
        }
        if (canMove)
        {
            //Fix for animation bug if player is running on a wall
            if (animator.GetBool("IsJumping") == true && animator.GetBool("IsOnWall") == true)
            {
                animator.SetBool("IsJumping", false);
            }
            horizontalMove = Input.GetAxisRaw("Horizontal") * runSpeed;

            if (Input.GetButtonDown("Jump") && canJump)
            {
                jump = true;
                animator.SetBool("IsJumping", true);
            }
            if (controller.m_OnWall && !isClimbing)
            {
                wallJump = true;
                animator.SetBool("IsOnWall", true);
            }
            else
            {
                wallJump = false;
                animator.SetBool("IsOnWall", false);
            }
            //boolean statements used for various animations
            animator.SetFloat("Speed", Mathf.Abs(horizontalMove));
        }
        else
        {
            // Stops the run, so FixedUpdate doesn't keep moving a player that can't move.
            horizontalMove = 0;
        }
        // The inventory is refreshed before its talisman flags set speed and jump force.
        im.UpdateInventory(false);
        UpdateMoveSpeed(im.runTalisman);
        controller.UpdateJumpForce(im.jumpTalisman);
    }
    /// <summary>
    /// Landing always ends the jump animation; the wall flag is cleared too when the player was on
    /// a wall with no jump pending.
    /// </summary>
    public void OnLanding()
    {
        //sets jump animation off when grounded
        animator.SetBool("IsJumping", false);
        if (!jump && wallJump)
        {
            animator.SetBool("IsOnWall", false);
        }
    }
    IEnumerator Explode(RaycastHit2D explodeInfo)
    {
        // If any condition fails, nothing is blasted, but canJump is still restored at the end.
        if (!canJump && !animator.GetBool("IsJumping") && !animator.GetBool("IsOnWall") && gm.mana >= manaCost)
        {
            //Delay so it synchronises with the animation & destruction
            yield return new WaitForSeconds(0.4f);
            EZCameraShake.CameraShaker.Instance.ShakeOnce(2f, 4f, 0f, 0.2f);
            Tilemap t = explodeInfo.collider.GetComponent<Tilemap>();
            GameObject blockEffect = Instantiate(brickParticles, explodeInfo.point, Quaternion.identity);
            blockEffect.transform.SetParent(null);
            Destroy(blockEffect, 5f);
            // The hit point lies on the tile's top edge, so it is moved 0.1 down to pick the cell
            // of the tile that was hit.
            t.SetTile(t.WorldToCell(new Vector3(explodeInfo.point.x, explodeInfo.point.y - 0.1f, 0)), null);
            gm.UpdateManaBar(manaCost);
            am.Play("Explosion");
            animator.SetBool("Explode", false);
        }
        canJump = true;
    }

    void FixedUpdate()
    {
        //uses the character controller for movement
        controller.Move(horizontalMove, jump);
        //Enables player to fall through platforms 
        if (!controller.m_Grounded && Input.GetAxisRaw("Vertical") < 0)
        {
            // Holding down while airborne doubles gravity to 2 for a faster drop.
            rb.gravityScale = 2f;
        }
        else if (!isClimbing)
        {
            rb.gravityScale = 1f;
        }
        // Made particles show if player is on a wall or running on the ground & not jumping
        if (horizontalMove != 0 && !animator.GetBool("IsJumping"))
        {
            walkParticles.SetActive(true);
        }
        else if (controller.m_OnWall && true)
        {
            walkParticles.SetActive(true);
        }
        else
        {
            walkParticles.SetActive(false);
        }
        // Cleared after Move, so a jump press set in Update is applied in only one physics step.
        jump = false;
    }
}
