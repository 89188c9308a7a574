/*
 * Sets up a shop table when it loads. It may remove itself; otherwise it picks a random item,
 * shows a frozen, non-interactive copy of it and sets a price. PlayerMovement later reads item and
 * cost to make the sale.
 */
using UnityEngine;
using TMPro;

public class Table : MonoBehaviour
{
    public GameObject[] purchasableItems;
    public GameObject item;
    public int cost;
    public TextMeshProUGUI costText;
    public Transform parent;

    private void Awake()
    {
        //20% destroy anyway
        if(Random.Range(1, 101) < 20)
        {
            // Values from 1 to 19 out of 1 to 100 lead here, 19 chances in 100.
            Destroy(gameObject);
        }
        transform.position = new Vector3(transform.position.x, transform.position.y, -0.3f);

        // item keeps the prefab, which is what PlayerMovement spawns on purchase; buyableItem is
        // only the copy on display.
        item = purchasableItems[Random.Range(0, purchasableItems.Length)];
        GameObject buyableItem = Instantiate(item, parent);

        if(buyableItem.GetComponent<Rigidbody2D>() != null)
        {
            buyableItem.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        }

        // The price is the item's costMultiplier times a base of 50 to 199, rounded, e.g. 1.5 ×
        // 100 gives 150.
        cost = (int)Mathf.Round(buyableItem.GetComponentInChildren<HealthPotion>().costMultiplier * Random.Range(50, 200));

        // The display colliders are switched off and sorting order set to 0, on the root if it has
        // a collider, otherwise on every child.
        if (buyableItem.GetComponent<BoxCollider2D>() != null)
        {
            buyableItem.GetComponent<BoxCollider2D>().enabled = false;
            buyableItem.GetComponent<SpriteRenderer>().sortingOrder = 0;
        }
        else
        {
            BoxCollider2D[] boxColliders = buyableItem.GetComponentsInChildren<BoxCollider2D>();
            foreach (BoxCollider2D b in boxColliders)
            {
                b.enabled = false;
                if (b.GetComponent<SpriteRenderer>() != null)
                {
                    b.GetComponent<SpriteRenderer>().sortingOrder = 0;
                }
            }
        }
        costText.text = cost.ToString();
        
    }
}
