using UnityEngine;
using UnityEngine.Tilemaps;
using System.Collections;
using TMPro;

/// <summary>
/// Reads input for Player 1, handles shops, pickups, ladders and mana blasts, and passes movement
/// to CharacterController2D in FixedUpdate.
/// </summary>
public class Player1Movement : MonoBehaviour
{
    bool canJump = true;

    public float runSpeed = 0.3f;

    public bool canMove = true;

    public CharacterController2D controller;
    public P1InventoryManager im;
    public Animator animator;

    public GameObject walkParticles;
    public GameObject brickParticles;

    public AudioManager am;
    public CoOpGameManager gm;

    Rigidbody2D rb;

    float inputVertical;

    public float distance;
    public LayerMask ladder;
    public LayerMask explodable;
    public LayerMask shop;
    public LayerMask items;

    [SerializeField] GameObject eKey;
    [SerializeField] GameObject bKey;

    public int manaCost;

    bool isClimbing = false;

    float horizontalMove;
    bool jump;
    bool wallJump;

    void Start()
    {
        gm = FindObjectOfType<CoOpGameManager>();

        rb = GetComponent<Rigidbody2D>();
    }

    public void UpdateMoveSpeed(bool runTalisman)
    {
        if (runTalisman)
            runSpeed = 0.4f;
        else
            runSpeed = 0.3f;
    }

    void Update()
    {
        // Player 1

        // Determine if the player is above a shop

        RaycastHit2D shopInfo = Physics2D.Raycast(transform.position, Vector2.up, distance, shop);

        if (shopInfo.collider != null)
        {
            Debug.DrawLine(transform.position, 
                new Vector2(transform.position.x,
                transform.position.y + distance - 0.5f), Color.red);

            // Create a reference to the table component attached to the shop
            Table table = shopInfo.collider.GetComponentInParent<Table>();

            // Display a key when the player is close to the shop
            bKey.SetActive(true);

            // Purchases only need enough total money. The cost then goes through AddP1Coins as a
            // negative amount.
            if (Input.GetButtonDown("Purchase") && gm.p1money >= table.cost)
            {
                // Get the child of the table object (the item) as reference
                GameObject item = Instantiate(table.item, transform.position, Quaternion.identity);

                BoxCollider2D[] ItemComponents = item.GetComponentsInChildren<BoxCollider2D>();
                foreach (BoxCollider2D BC2D in ItemComponents)
                    BC2D.enabled = true;

                // Update the money
                gm.AddP1Coins(-table.cost);

                // Remove the shop table and sprites
                Destroy(table.transform.GetChild(0).gameObject);
                Destroy(table.transform.GetChild(1).gameObject);
                Destroy(table.transform.GetChild(2).gameObject);
            }
        }
        else
            bKey.SetActive(false);

        // Detect if the player is close to an inventory item
        Collider2D inventoryItem = Physics2D.OverlapCircle(transform.position, 2, items);

        if (inventoryItem != null)
        {
            Debug.DrawLine(transform.position, inventoryItem.transform.position);

            // Display a key when the player is close to an item
            eKey.SetActive(true);

            if (Input.GetButtonDown("Pickup"))
            {
                am.Play("Pickup");
                // Pick up the item
                im.AddToInventory(inventoryItem.transform.parent.gameObject);
                // Destroy the item when picked up
                Destroy(inventoryItem.transform.parent.gameObject, 0.1f);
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

            // Calculate to the ground
            RaycastHit2D groundInfo = Physics2D.Raycast(transform.position, Vector2.down, distance + 1, explodable);

            if (groundInfo.collider != null)
            {
                if (gm.p1mana >= manaCost)
                {
                    Debug.DrawLine(gameObject.transform.position, groundInfo.point, Color.green);

                    if (Input.GetButtonDown("Attack") && canJump && animator.GetBool("IsJumping") == false
                        && animator.GetBool("IsOnWall") == false)
                    {
                        // canJump doubles as the blast lock: it blocks jumping and a second blast
                        // until Explode finishes.
                        canJump = false;

                        animator.SetBool("Explode", true);
                        StartCoroutine(Explode(groundInfo));
                    }
                }
            }

        // Check if the player is near a ladder
        RaycastHit2D ladderInfo = Physics2D.Raycast(transform.position, Vector2.up, distance, ladder);

        if (ladderInfo.collider != null)
        {
            if (Input.GetButtonDown("Vertical"))
            {
                isClimbing = true;
                animator.SetBool("IsJumping", false);
                animator.SetBool("IsOnWall", false);
            }
        }
        else
            isClimbing = false;

        // Determines if the player is climbing up a ladder
        if (isClimbing == true)
        {
            inputVertical = Input.GetAxisRaw("Vertical"); // -1 is down, 1 is up
            // Climb speed follows runSpeed, so a speed talisman also speeds up climbing: 0.3 gives
            // 3 units per second.
            rb.velocity = new Vector2(rb.velocity.x, inputVertical * runSpeed * 10);
            rb.gravityScale = 0;
        }
        else
            rb.gravityScale = 1;

        if (canMove == true)
        {
            if (animator.GetBool("IsJumping") == true && animator.GetBool("IsOnWall") == true)
                animator.SetBool("IsJumping", false);

            horizontalMove = Input.GetAxisRaw("Horizontal") * runSpeed;

            if (Input.GetButtonDown("Jump") && canJump == true)
            {
                jump = true;
                animator.SetBool("IsJumping", true);
            }

            if (controller.m_OnWall == true && isClimbing == false)
            {
                wallJump = true;
                animator.SetBool("IsOnWall", true);
            }
            else
            {
                wallJump = false;
                animator.SetBool("IsOnWall", false);
            }

            animator.SetFloat("Speed", Mathf.Abs(horizontalMove));
        }
        else
            // Stops the run, so FixedUpdate doesn't keep moving a player that can't move.
            horizontalMove = 0;

        // Passing false keeps the sprite unchanged. Talisman flags are reapplied every frame, so
        // dropping an item removes its bonus on the next frame.
        im.UpdateInventory(false);

        // Update the movement of the player if the speed or jump talisman is picked up
        UpdateMoveSpeed(im.runTalisman);
        controller.UpdateJumpForce(im.jumpTalisman);
    }

    public void OnLanding()
    {
        animator.SetBool("IsJumping", false);

        if (!jump && wallJump == true)
            animator.SetBool("IsOnWall", false);
    }

    IEnumerator Explode(RaycastHit2D explodeInfo)
    {
        // Conditions are checked again because mana or state may have changed since the button
        // press. canJump is reset afterwards whatever the result.
        if (canJump == false && animator.GetBool("IsJumping") == false
            && animator.GetBool("IsOnWall") == false && gm.p1mana >= manaCost)
        {
            // Wait anim explode duration
            yield return new WaitForSeconds(0.4f);

            EZCameraShake.CameraShaker.Instance.ShakeOnce(2f, 4f, 0f, 0.2f);

            Tilemap tileMap = explodeInfo.collider.GetComponent<Tilemap>();

            GameObject particleBrick = Instantiate(brickParticles, 
                explodeInfo.point, Quaternion.identity);

            particleBrick.transform.SetParent(null);

            Destroy(particleBrick, 5f);

            // Remove corrupt iron
            tileMap.SetTile(tileMap.WorldToCell(new Vector3(explodeInfo.point.x, 
                explodeInfo.point.y - 0.1f, 0)), null);

            // Update the mana bar by deducting the mana cost
            gm.UpdateP1ManaBar(manaCost);

            am.Play("Explosion");

            animator.SetBool("Explode", false);
        }

        canJump = true;
    }

    void FixedUpdate()
    {
        // Move our character
        controller.Move(horizontalMove, jump);

        // Holding down in mid-air doubles gravity for a fast fall. Gravity is restored only off a
        // ladder, so climbing keeps the zero set in Update.
        if (!controller.m_Grounded && Input.GetAxisRaw("Vertical") < 0)
        {
            rb.gravityScale = 2f;
        }
        else if (isClimbing == false)
        {
            rb.gravityScale = 1f;
        }

        if (horizontalMove != 0 && animator.GetBool("IsJumping") == false)
        {
            walkParticles.SetActive(true);
        }
        else if (controller.m_OnWall == true)
        {
            walkParticles.SetActive(true);
        }
        else
        {
            walkParticles.SetActive(false);
        }

        // jump is cleared after each physics step, so one press gives one jump.
        jump = false;
    }
}
