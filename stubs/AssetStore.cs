// Small working replacements for two asset-store scripts that this project uses and does not hold:
// SWS.splineMove (moves a vehicle along its path) and bl_MiniMapItem (an object's minimap marker),
// with only the members src/ calls.
using UnityEngine;

namespace SWS
{
    /// <summary>Moves its object along its waypoints at speed each frame, round and round, until
    /// Stop().</summary>
    public class splineMove : MonoBehaviour
    {
        public Vector3[] waypoints = new Vector3[0];
        public float speed = 5f;
        public bool moving { get; private set; } = true;
        int next;

        void Update()
        {
            if (!moving || waypoints.Length == 0) return;
            transform.position = Vector3.MoveTowards(transform.position, waypoints[next], speed * Time.deltaTime);
            if (Vector3.Distance(transform.position, waypoints[next]) < 0.001f) next = (next + 1) % waypoints.Length;
        }

        public void Stop() => moving = false;
    }
}

/// <summary>Puts a marker for its object on the minimap, a child object that goes where it goes.</summary>
public class bl_MiniMapItem : MonoBehaviour
{
    GameObject marker;

    void Start()
    {
        marker = new GameObject(name + " marker");
        marker.transform.parent = transform;
        marker.transform.position = transform.position;
    }

    /// <summary>Takes the marker off the minimap, at once here.</summary>
    public void DestroyItem(bool delayed) => Destroy(marker);
}
