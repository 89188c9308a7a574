/*
 * Rotates this object to point at the exit, searching for the Exit-tagged object each frame until
 * one exists.
 */
using UnityEngine;

public class PointToExit : MonoBehaviour
{
    private GameObject exit;

    void Update()
    {
        //arrow points to exit
        if(exit == null)
        {
            exit = GameObject.FindGameObjectWithTag("Exit");
        }
        else
        {
            Vector3 diff = exit.transform.position - transform.position;
            float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
            // Atan2 gives the angle in degrees about the z axis; an exit straight above gives 90.
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
        
    }
}
