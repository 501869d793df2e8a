/*
 * Listens for trigger entries and checks whether the entering collider is tagged environment.
 */
using UnityEngine;

public class Foots : MonoBehaviour
{

    void OnTriggerEnter(Collider c)
    {
        if (c.tag == "environment")
        {
        }

    }
}
