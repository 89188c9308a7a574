/*
 * A chest that removes itself in Start half the time; otherwise a player touching it plays a
 * sound, counts an opened chest, maybe drops a random item and leaves particles.
 */
using UnityEngine;

public class Chest : MonoBehaviour
{
    public GameObject[] items;
    public GameObject chestParticles;

    void Start()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, -0.3f);

        // Integer Random.Range excludes the max, so rand is 1 or 2.
        int rand = Random.Range(1, 3);

        if(rand == 1)
        {
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Inclusive 0 to 100: values 0 through 80 drop an item, 81 of 101 outcomes, about 80%.
        int rand = Random.Range(0, 101);

        if(collider.tag == "Player")
        {
            FindObjectOfType<AudioManager>().Play("Open");
            FindObjectOfType<ObjectiveManager>().chestsOpened++;

            if (rand <= 80)
            {
                Instantiate(items[Random.Range(0, items.Length)], transform.position, Quaternion.identity);
            }

            GameObject particle = Instantiate(chestParticles, transform.position, Quaternion.identity);
            particle.transform.SetParent(null);
            Destroy(particle, 5);

            // Hidden at once, so a second player's contact this frame gives nothing more.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
