using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds at most one item; picking up a new one drops the old one first.
/// </summary>
public class InventoryManager : MonoBehaviour
{
    //Gameobject to pickup
    private GameObject inventory; 
    //Where the item is stored
    private GameObject storedItem; 
    //Set the inventory image in the inspector
    [SerializeField] 
    private Image inventoryImage;

    //Use to access the player
    private PlayerMovement pm;

    //Reference to the empty sprite
    public Sprite empty;

    public bool runTalisman;
    public bool jumpTalisman;


    // Start is called before the first frame update
    void Start()
    {
        pm = FindObjectOfType<PlayerMovement>();
        // With inventory still null this only blanks the slot image.
        UpdateInventory(true);
    }

    //Update what is stored in the inventory
    public void UpdateInventory(bool updateSprite)
    {
        //If the inventory isn't empty and there is nothing currently stored
        if (inventory != null && storedItem == null)
        {
            //Instational a storedItem gameobject
            storedItem = Instantiate(inventory, transform.position, Quaternion.identity, null);
            //Make sure it's not visible
            storedItem.gameObject.SetActive(false);

            //If the sprite should be updated
            if (updateSprite == true)
            {
                //Update the sprite
                inventoryImage.sprite = inventory.GetComponentInChildren<SpriteRenderer>().sprite;
            }
                    
            //If the item is a talisman
            if (inventoryImage.sprite.name == "speed_talisman")
            {
                //Make sure the player has the right talismand by enabling and disabling availability
                runTalisman = true;
                // The talismans are exclusive, so setting one always clears the other.
                jumpTalisman = false;
                // The previous talisman's speed or jump bonus is not reverted here.
                pm.UpdateMoveSpeed(runTalisman);
            }
            else if(inventoryImage.sprite.name == "jump_talisman")
            {
                //Make sure the player has the right talismand by enabling and disabling availability
                jumpTalisman = true;
                runTalisman = false;
                FindObjectOfType<CharacterController2D>().UpdateJumpForce(jumpTalisman);
            }
            else
            {
                // Any other item gives no talisman effect.
                jumpTalisman = false;
                runTalisman = false;
            }
        }
        //If there is nothing new to store
        else
        {
            // Reached when a copy is already stored or nothing is held, so a second call never
            // spawns a duplicate.
            if (updateSprite == true)
            {
                //Make sure the sprite is blank
                inventoryImage.sprite = empty;
            }
        }
    }

    //Add an item to the player inventory
    public void AddToInventory(GameObject item)
    {
        //Drop any item currently in inventory
        DropItem();
        // inventory must be set after DropItem, which clears it.
        inventory = item;
        UpdateInventory(true);
    }

    //Drop any there that is being store in the inventory
    public void DropItem()
    {
        jumpTalisman = false;
        runTalisman = false;

        if (storedItem != null)
        {
            storedItem.gameObject.SetActive(true);
            // Unparented so the dropped item no longer follows the holder.
            storedItem.transform.parent = null;
            storedItem.transform.position = new Vector3(transform.position.x, transform.position.y, -0.3f);
            // Looks up an object named "Player" by name; in co-op no such name may exist, and Find
            // would then return null.
            storedItem.GetComponent<Rigidbody2D>().AddForce(GameObject.Find("Player").transform.right * 5);
            storedItem = null;
            inventory = null;
            // inventory is null here, so this only blanks the slot image.
            UpdateInventory(true);
        }
    }
}
