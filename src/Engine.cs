/*
 * Spawns the fire prefab at this object's pose whenever a hand-tagged collider enters its trigger,
 * parented so it follows.
 */
using UnityEngine;

public class Engine: MonoBehaviour
{
    public GameObject fire;
    void OnTriggerEnter(Collider c)
    {
        if (c.tag == "hand")
        {
            GameObject instance = Instantiate(fire, transform.position, transform.rotation);
            instance.transform.parent = transform;
        }

    }
}
