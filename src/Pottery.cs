/*
 * Breakable pot that may remove itself at start, and otherwise pays a random coin amount to the
 * player who touches it. In co-op it credits that player by name. Start finds the manager, and the
 * trigger handler uses whichever one was found to choose between the single-player and co-op
 * payout.
 */
using UnityEngine;

public class Pottery : MonoBehaviour
{
    public GameManager gm;
    public CoOpGameManager cgm;
    public GameObject potteryParticles;
    private void Start()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, -0.3f);
        //gets the correct game manager
        if (GameObject.Find("Main Camera") != null)
        {
            gm = GameObject.Find("Main Camera").GetComponent<GameManager>();
        }
        else
        {
            cgm = FindObjectOfType<CoOpGameManager>();
        }
        //50% destroy
        if(Random.Range(1, 3) == 1)
        {
            Destroy(gameObject);
        }
    }
    private void OnTriggerEnter2D(Collider2D collider)
    {
        //randomises coins received
        int coinsToGive = Random.Range(5, 21);
        if(collider.tag == "Player")
        {
            FindObjectOfType<AudioManager>().Play("Coin");
            //co-op coin amount
            if(cgm != null)
            {
                //p1 or p2 coins
                if(collider.name == "Player1")
                {
                    cgm.AddP1Coins(coinsToGive);
                }
                else
                {
                    cgm.AddP2Coins(coinsToGive);
                }
            }
            else
            {
                gm.AddCoins(coinsToGive);
            }
            GameObject potteryEffect = Instantiate(potteryParticles, transform.position, Quaternion.identity);
            potteryEffect.transform.SetParent(null);
            Destroy(potteryEffect, 5f);
            // Hidden at once, so a second player's contact this frame gives nothing more.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
