using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CharacterController2D : MonoBehaviour
{
    [SerializeField] private float m_JumpForce = 600f;			// Amount of force added when the player jumps.
    [SerializeField] private float m_JumpPushForce = 5f;
    [Range(0, 0.3f)] [SerializeField] private float m_MovementSmoothing = .05f;	// How much to smooth out the movement
    [SerializeField] private bool m_AirControl = false;							// Whether or not a player can steer while jumping;
    [SerializeField] private LayerMask m_WhatIsGround;                          // A mask determining what is ground to the character
    [SerializeField] private LayerMask m_WhatIsWall;                            // A mask determining what is wall to the character
    [SerializeField] private Transform m_GroundCheck;							// A position marking where to check if the player is grounded.
    [SerializeField] private Transform m_CeilingCheck;
    [SerializeField] private Transform m_LeftWallCheck;
    [SerializeField] private Transform m_RightWallCheck;

    public bool m_Grounded;            // Whether or not the player is grounded.
    const float k_GroundedRadius = .2f; // Radius of the overlap circle to determine if grounded
    const float k_CeilingRadius = .2f; // Radius of the overlap circle to determine if the player can stand up
    const float k_WallDistance = 0.1f; // Distance over which player is touching wall
    private Rigidbody2D m_Rigidbody2D;
    private bool m_FacingRight = true;  // For determining which way the player is currently facing.
    private Vector3 m_Velocity = Vector3.zero;
    private string axisSuffix;          // "2" on player 2, whose controller reads player 2's axes.

    public RaycastHit2D m_OnLeftWall;
    public RaycastHit2D m_OnRightWall;
    public bool m_OnWall;            // Whether or not the player is on a Wall.

    public float wallSlideSpeedMax = 3;
    public float wallStickTime = .25f;
    public float timeToWallUnstick;

    public int wallDirX;
    public Vector2 wallJumpClimb;
    public Vector2 wallJumpOff;
    public Vector2 wallLeap;
    public Vector2 jumpVector;
    public Vector2 input;

    [Header("Events")]
    [Space]

    public UnityEvent OnLandEvent;

    [System.Serializable]
    public class BoolEvent : UnityEvent<bool> { }

    private void Awake()
    {
        m_Rigidbody2D = GetComponent<Rigidbody2D>();
        axisSuffix = GetComponent<Player2Movement>() != null ? "2" : "";

        if (OnLandEvent == null)
            OnLandEvent = new UnityEvent();

        // Checked every 0.3 s rather than every frame, which sets the footstep rate.
        InvokeRepeating("PlayWalkSound", 0f, 0.3f);
    }

    public void UpdateJumpForce(bool jumpTalisman)
    {
        // Move assigns jumpVector as the whole velocity, so its x also replaces horizontal speed
        // at take-off.
        if (jumpTalisman)
            jumpVector.y = 8;
        else
            jumpVector.y = 6;
    }

    private void FixedUpdate()
    {
        input = new Vector2(Input.GetAxisRaw("Horizontal" + axisSuffix), Input.GetAxisRaw("Vertical" + axisSuffix));

        bool wasGrounded = m_Grounded;
        // Cleared each step and set again only if the ground circle overlaps something other than
        // this object.
        m_Grounded = false;

        m_OnLeftWall = Physics2D.Raycast(m_LeftWallCheck.position, Vector2.left, k_WallDistance, m_WhatIsWall);
        m_OnRightWall = Physics2D.Raycast(m_RightWallCheck.position, Vector2.right, k_WallDistance, m_WhatIsWall);
        m_OnWall = m_OnLeftWall.collider != null || m_OnRightWall.collider != null;

        // Left wins when both walls touch; with no wall it reads 1, but it is only used while
        // m_OnWall.
        wallDirX = (m_OnLeftWall) ? -1 : 1;

        m_Velocity.y = Mathf.Clamp(m_Velocity.y, 0, 600);

        if (m_OnWall)
        {
            m_Grounded = false;
            // Time.deltaTime here is the fixed step, so a 0.25 s stick time at 50 Hz lasts 13
            // steps; it resets each step off the wall.
            if(timeToWallUnstick > 0)
            {
                m_Velocity.x = 0;

                // A small upward force slows the slide while sticking.
                if (m_Rigidbody2D.velocity.y < 0)
                    m_Rigidbody2D.AddForce(new Vector2(0, 8));

                timeToWallUnstick -= Time.deltaTime;
            }
        }
        else
            timeToWallUnstick = wallStickTime;

        // The player is grounded if above ground
        Collider2D[] colliders = Physics2D.OverlapCircleAll(m_GroundCheck.position, k_GroundedRadius, m_WhatIsGround);
        for (int i = 0; i < colliders.Length; i++)
        {
            if(colliders[i].gameObject != gameObject)
            {
                m_Grounded = true;
                // Fires only while falling on the step that grounding resumes.
                if (!wasGrounded && m_Rigidbody2D.velocity.y < 0)
                    OnLandEvent.Invoke();
            }
        }
    }

    public void Move (float move, bool jump)
    {
        //only control the player if grounded or airControl is turned on
        if (m_Grounded || m_AirControl)
        {
            // Move the character by finding the target velocity
            Vector3 targetVelocity = new Vector2(move * 10f, m_Rigidbody2D.velocity.y);
            // And then smoothing it out and applying it to the character
            m_Rigidbody2D.velocity = Vector3.SmoothDamp(m_Rigidbody2D.velocity, targetVelocity, ref m_Velocity, m_MovementSmoothing);

            // If the input is moving the player right and the player is facing left...
            if (move > 0 && !m_FacingRight)
            {
                // ... flip the player.
                Flip();
            }
            // Otherwise if the input is moving the player left and the player is facing right...
            else if (move < 0 && m_FacingRight)
            {
                // ... flip the player.
                Flip();
            }
        }
        // If the player should jump...
        if (m_Grounded && jump)
        {
            // Add a vertical force to the player.
            FindObjectOfType<AudioManager>().Play("Jump");
            // Cleared at once so a second Move before the next FixedUpdate cannot jump again.
            m_Grounded = false;
            m_Rigidbody2D.velocity = jumpVector;
        }
        else if(m_OnWall && jump)
        {
            WallJump();
        }
    }

    private void WallJump()
    {
        FindObjectOfType<AudioManager>().Play("Jump");

        if (m_OnWall)
        {
            // Pushing toward the wall climbs, no horizontal input pushes off, anything else leaps.
            if(wallDirX == input.x)
            {
                m_Rigidbody2D.velocity = wallJumpClimb;
            }
            else if(input.x == 0)
            {
                m_Rigidbody2D.velocity = new Vector2(-wallDirX * wallJumpOff.x, wallJumpOff.y);
            }
            else
            {
                m_Rigidbody2D.velocity = new Vector2(-wallDirX * wallLeap.x, wallLeap.y);
            }
        }        
    }

    private void Flip()
    {
        // Switch the way the player is labelled as facing.
        m_FacingRight = !m_FacingRight;

        // If any object named "Player" exists, its sprite is flipped, even when this controller
        // sits on another object.
        if(GameObject.Find("Player") != null)
        {
            GameObject.Find("Player").GetComponent<SpriteRenderer>().flipX = !m_FacingRight;
        }
        else
        {
            GetComponent<SpriteRenderer>().flipX = !m_FacingRight;
        }
    }

    void PlayWalkSound()
    {
        // Either player's horizontal button triggers the sound on any grounded controller.
        if((Input.GetButton("Horizontal") || Input.GetButton("Horizontal2")) && m_Grounded)
        {
            FindObjectOfType<AudioManager>().Play("Walk");
        }
    }
}
