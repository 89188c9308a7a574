/*
 * Walks the parent back and forth along x at a slightly randomised speed. It reverses whenever
 * this trigger enters a collider tagged "Turn" and flips the parent's x scale to face the way it
 * moves.
 */
using UnityEngine;

public class FollowWaypoints : MonoBehaviour
{
    public float speed;
    public bool MoveRight;

    private void Start()
    {
        // Float Random.Range is used, so a speed of 2 becomes anything from 1.9 to 2.1.
        speed = Random.Range(speed - 0.1f, speed + 0.1f);
    }

    private void Update()
    {
        if (MoveRight)
        {
            transform.parent.Translate(1f * Time.deltaTime * speed, 0f, 0f);
            transform.parent.localScale = new Vector2(1f, 1f);
        }
        else
        {
            transform.parent.Translate(-1f * Time.deltaTime * speed, 0f, 0f);
            transform.parent.localScale = new Vector2(-1f, 1f);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Turn")
        {
            MoveRight = !MoveRight;
        }
    }
}
