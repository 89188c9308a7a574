/*
 * A coin that, on player contact, plays a sound, adds a random amount to the touching player's
 * level money unless that would reach the cap, spawns particles and removes its parent.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    GameManager gm;
    CoOpGameManager cgm;

    public GameObject coinParticles;
    
    // Start is called before the first frame update
    void Start()
    {
        // A camera named Main Camera means single-player; otherwise the co-op manager is found.
        if(GameObject.Find("Main Camera") != null)
        {
            gm = GameObject.Find("Main Camera").GetComponent<GameManager>();
        }
        else
        {
            cgm = FindObjectOfType<CoOpGameManager>();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Integer range excludes 35, so i is 15 to 34.
        int i = Random.Range(15, 35);

        if (collision.tag == "Player")
        {
            FindObjectOfType<AudioManager>().Play("Coin");

            if (gm != null)
            {
                // Strict test: with moneyThisLevel 80 and maxMoney 100, i = 20 gives 100 and is
                // refused, yet the coin is still consumed below.
                if(gm.moneyThisLevel + i < gm.maxMoney)
                {
                    gm.AddCoins(i);
                }
            }
            else
            {
                // Only an object named Player1 credits player 1; any other player object credits
                // player 2.
                if(collision.name == "Player1")
                {
                    if (cgm.p1moneyThisLevel + i < cgm.p1maxMoney)
                    {
                        cgm.AddP1Coins(i);
                    }
                }
                else
                {
                    if (cgm.p2moneyThisLevel + i < cgm.p2maxMoney)
                    {
                        cgm.AddP2Coins(i);
                    }
                }               
            }

            GameObject particle = Instantiate(coinParticles, transform.position, Quaternion.identity);
            particle.transform.SetParent(null);
            Destroy(particle, 5);

            // Hidden at once, so a second player's contact this frame gives nothing more.
            transform.parent.gameObject.SetActive(false);
            Destroy(transform.parent.gameObject);
        }
    }
}
