/*
 * Keeps a single background-sound object alive across scene loads: the first instance persists,
 * and any later copy destroys its own object in Awake.
 */
using UnityEngine;

public class BGSoundScript : MonoBehaviour
{
    private static BGSoundScript instance;
    public static BGSoundScript Instance
    {
        get { return instance; } 
    }

    private void Awake()
    {
        if((instance != null) && (instance != this))
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
