using UnityEngine;

/// <summary>
/// Pickup that either refills a stat up to its cap or raises a cap, for single-player or co-op
/// depending on which manager is found in the scene.
/// </summary>
public class HealthPotion : MonoBehaviour
{
    //Get the game manager
    private GameManager gm;
    private CoOpGameManager cgm;


    public Stats stats;

    //Cost/price multiplier
    public float costMultiplier;

    //Amount to heal or to increaser the stats by
    public int amountToEffect;

    //Particle Effect that will be spawned
    public GameObject particles;

    void Awake()
    {
        // A camera named "Main Camera" marks single-player; when it is absent the co-op manager is
        // used, so exactly one of gm and cgm ends up set.
        if (GameObject.Find("Main Camera"))
            gm = GameObject.Find("Main Camera").GetComponent<GameManager>();
        else
            cgm = FindObjectOfType<CoOpGameManager>();
    }

    //When the player collects the potion...
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            if (gm != null)
            {
                switch (stats)
                {
                    case Stats.Health:
                        // Healing is only blocked when already at max; health can overshoot
                        // maxHealth by up to amountToEffect - 1, e.g. 95 + 20 = 115 with a max of
                        // 100.
                        if (gm.health < gm.maxHealth)
                        {
                            //Heal the player
                            gm.health += amountToEffect;
                            // The potion is only consumed inside Particles, so a full-health
                            // player walks over it and leaves it in place.
                            Particles();
                        }
                        break;

                    case Stats.Mana:
                        if (gm.mana < gm.maxMana)
                        {
                            //Give the player more mana
                            gm.mana += amountToEffect;
                            Particles();
                        }
                        break;

                    // Max-stat potions apply with no guard and are always consumed.
                    case Stats.MaxHealth:
                        //Increase the player max health
                        gm.maxHealth += amountToEffect;
                        Particles();
                        break;

                    case Stats.MaxMana:
                        //Increase the player max mana
                        gm.maxMana += amountToEffect;
                        Particles();
                        break;

                    case Stats.MaxMoney:
                        //Increase the player max coins
                        gm.maxMoney += amountToEffect;
                        Particles();
                        break;
                    default:
                        break;
                }
            } else {
                // Any collider tagged Player that is not named "Player1" counts as player two.
                if (collision.name == "Player1")
                {
                    switch (stats)
                    {
                        case Stats.Health:
                            if (cgm.p1health < cgm.p1maxHealth)
                            {
                                //Heal the player
                                cgm.p1health += amountToEffect;
                                Particles();
                            }
                            break;
    
                        case Stats.Mana:
                            if (cgm.p1mana < cgm.p1maxMana)
                            {
                                //Give the player more mana
                                cgm.p1mana += amountToEffect;
                                Particles();
                            }
                            break;
    
                        case Stats.MaxHealth:
                            //Increase the player max health
                            cgm.p1maxHealth += amountToEffect;
                            Particles();
                            break;
    
                        case Stats.MaxMana:
                            //Increase the player max mana
                            cgm.p1maxMana += amountToEffect;
                            Particles();
                            break;
    
                        case Stats.MaxMoney:
                            //Increase the player max coins
                            cgm.p1maxMoney += amountToEffect;
                            Particles();
                            break;
                        default:
                            break;
                    }
                    // Refreshed after the change, so the hearts show the new health.
                    cgm.UpdateP1Health();
                } else {
                    switch (stats)
                    {
                        case Stats.Health:
                            if (cgm.p2health < cgm.p2maxHealth)
                            {
                                //Heal the player
                                cgm.p2health += amountToEffect;
                                Particles();
                            }
                            break;
    
                        case Stats.Mana:
                            if (cgm.p2mana < cgm.p2maxMana)
                            {
                                //Give the player more mana
                                cgm.p2mana += amountToEffect;
                                Particles();
                            }
                            break;
    
                        case Stats.MaxHealth:
                            //Increase the player max health
                            cgm.p2maxHealth += amountToEffect;
                            Particles();
                            break;
    
                        case Stats.MaxMana:
                            //Increase the player max mana
                            cgm.p2maxMana += amountToEffect;
                            Particles();
                            break;
    
                        case Stats.MaxMoney:
                            //Increase the player max coins
                            cgm.p2maxMoney += amountToEffect;
                            Particles();
                            break;
                        default:
                            break;
                    }
                    cgm.UpdateP2Health();
                }                
            }
        }
    }

    /// <summary>
    /// Plays the pickup effect and destroys the potion; when particles is unassigned nothing
    /// happens, so the stat still changes but the potion stays and can be picked up again.
    /// </summary>
    void Particles()
    {
        if (particles != null)
        {
            FindObjectOfType<AudioManager>().Play("Pickup");
            GameObject run = Instantiate(particles, transform.position, Quaternion.identity);
            // Detached so the effect survives the potion's own destruction below.
            run.transform.SetParent(null);
            Destroy(run, 5f);

            if (gm != null)
                gm.UpdateHealth();

            // Hidden at once, so a second player's contact this frame gives nothing more.
            gameObject.SetActive(false);
            // When the potion is a child, the whole parent object is removed so no empty holder is
            // left behind.
            if (transform.parent != null)
                Destroy(transform.parent.gameObject);
            else
                Destroy(gameObject);
        }
    }

}
