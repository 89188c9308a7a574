/*
 * Holds one picked-up item for Player 1 as an inactive copy and shows its sprite in a UI image. A
 * talisman sprite sets a flag and applies a speed or jump boost. Picking up drops any held item
 * first.
 */
using UnityEngine;
using UnityEngine.UI;

public class P1InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Template the copy is made from; null when nothing is held.
    /// </summary>
    GameObject inventory;
    GameObject storedItem;
    [SerializeField] private Image inventoryImage;
    public Sprite empty;
    Player1Movement pm;
    public bool runTalisman, jumpTalisman;

	void Start ()
    {
        pm = FindObjectOfType<Player1Movement>();
        UpdateInventory(true);
    }

    public void UpdateInventory(bool updateSprite)
    {
        // Runs once per pickup: once the copy exists, later calls, including the per-frame call
        // with false, change nothing.
        if (inventory != null && storedItem == null)
        {
            storedItem = Instantiate(inventory, transform.position, Quaternion.identity);
            storedItem.gameObject.SetActive(false);

            // Update the sprite when the inventory item is picked up, NOT on every frame
            if (updateSprite)
                inventoryImage.sprite = inventory.GetComponentInChildren<SpriteRenderer>().sprite;

            // The talisman kind is read from the sprite's name; any other sprite clears both
            // flags.
            if (inventoryImage.sprite.name == "speed_talisman")
            {
                runTalisman = true;
                jumpTalisman = false;
                pm.UpdateMoveSpeed(runTalisman);
            }
            else if (inventoryImage.sprite.name == "jump_talisman")
            {
                jumpTalisman = true;
                runTalisman = false;
                pm.GetComponent<CharacterController2D>().UpdateJumpForce(jumpTalisman);
            }
            else
            {
                jumpTalisman = false;
                runTalisman = false;
            }
        }
        else
        {
            if (updateSprite)
                inventoryImage.sprite = empty;
        }
    }

    // Add a parameter so the item can be assigned from the player with the inventory
    public void AddToInventory(GameObject item)
    {
        DropItem();

        inventory = item;
        UpdateInventory(true);
    }

    /// <summary>
    /// Clears the flags even when nothing is held, and ends with UpdateInventory(true) to show the
    /// empty sprite.
    /// </summary>
    public void DropItem()
    {
        jumpTalisman = false;
        runTalisman = false;
        if (storedItem != null)
        {
            storedItem.gameObject.SetActive(true);
            storedItem.transform.parent = null;
            // The copy is set at z -0.3 and pushed along Player1's right direction.
            storedItem.transform.position = new Vector3(transform.position.x,
                transform.position.y, -0.3f);
            storedItem.GetComponent<Rigidbody2D>().AddForce(GameObject.Find("Player1").transform.right * 5f);
            storedItem = null;
            inventory = null;
            UpdateInventory(true);
        }
    }
}
