/*
 * Bobs the object up and down, offsetting y each frame so it swings over about one unit.
 */
using UnityEngine;

public class MegaSlimeFloat : MonoBehaviour
{
    void Update()
    {
        Vector3 Ppos = new Vector3();

        Ppos.x = transform.position.x;
        Ppos.y = transform.position.y + Mathf.Sin(Time.time) * Time.deltaTime / 2;

        Ppos.x = transform.position.x;
        transform.position = Ppos;
    }
}
