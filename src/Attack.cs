/*
 * Resolves what a strike does to whatever it collides with. Environment contacts spawn the hittenv
 * effect at the first contact point, turned so its up axis follows the surface normal, then
 * deactivate this object. People contacts freeze the victim's Animation, remove its minimap marker
 * and destroy it after three seconds. Car contacts stop the car's spline movement, play a random
 * carHit clip, spawn hittrafic, free its physics and push it according to Shared.Attacktype. Type
 * 3 instead carries the car and hands it to throwobj half a second later through the shared
 * Collidingobj field.
 */
using UnityEngine;

public class Attack : MonoBehaviour
{
    /// <summary>
    /// Raised to 1 on the first People contact and held there, then reset to 0 by OnCollisionExit
    /// when a People collider separates.
    /// </summary>
    private int counter;

    public GameObject Cameraa;
    public GameObject hittrafic;
    public GameObject hittenv;
    public GameObject Collidingobj;
    public AudioClip[] carHit;
    private AudioSource audios;
    public GameObject fire;


    void Start()
    {
        print(gameObject.name);
        
    }

    void OnCollisionExit(Collision c)
    {
        if (c.gameObject.tag == "People")
        {
            counter = 0;
        }
    }
    void OnCollisionEnter(Collision c)
    {
        print("inner" + c.gameObject.name);
        // if colliding object is environment
        if (c.gameObject.tag == "environment")
        {
            ContactPoint contact = c.contacts[0];
            Quaternion rotation = Quaternion.FromToRotation(Vector3.up, contact.normal);
            Vector3 position = contact.point;
            Instantiate(hittenv, position, rotation);
            gameObject.SetActive(false);
        }
        // if colliding object is citizen
        if (c.gameObject.tag == "People")
        {
            // if we have not hit him yet
            if (counter < 1)
            {
                counter++;
            }
            // kill him
            Destroy(c.collider.GetComponentInParent<Animation>().gameObject, 3f);
            // stop his animation
            c.collider.GetComponentInParent<Animation>().enabled = false;

            c.collider.GetComponentInParent<Animation>().gameObject.GetComponent<bl_MiniMapItem>().DestroyItem(false);
        }

        // if player colliding object is a vehicle
        if (c.gameObject.tag == "Car")
        {
            // Stops the spline follower found on the car or its parents before physics takes over.
            c.collider.gameObject.GetComponentInParent<SWS.splineMove>().Stop();
            
            if (c.collider.GetComponent<disturbedTafic>().firstAttack)
            {
                c.collider.GetComponent<disturbedTafic>().firstAttack = false;
            }
            // The int overload of Random.Range excludes its top, so any of the clips can play.
            int randomaudio = Random.Range(0, carHit.Length);

            c.collider.GetComponent<AudioSource>().PlayOneShot(carHit[randomaudio]);
            // car rigidbody
            Rigidbody vehicleRb = c.collider.GetComponent<Rigidbody>();
            // A kinematic Rigidbody ignores AddForce and AddTorque, so this must come before every
            // push below.
            vehicleRb.isKinematic = false;
            // instatiate hittrafic object
            ContactPoint contact = c.contacts[0];
            Quaternion rotation = Quaternion.FromToRotation(Vector3.up, contact.normal);
            Vector3 position = contact.point;
            Instantiate(hittrafic, position, rotation);
            // if attack is kickattack
            if (Shared.Attacktype == 0)
            {
                // get direction for kick
                Vector3 direction = c.collider.transform.position - transform.position;
                // The direction is not normalized, so the push grows with distance; for an offset
                // of (2, 0, 3) the kick force is (600000, 30000, 900000).
                direction.y = direction.y + 0.1f;
                vehicleRb.AddForce(direction * 300000f);
                vehicleRb.AddTorque(direction * 300000f);
                // make all roadobject non kinematic
                foreach (Transform car in c.collider.transform)
                {
                    if (car.GetComponent<Rigidbody>())
                    {
                        car.GetComponent<Rigidbody>().isKinematic = false;
                    }
                }
            }
            // if attack is hitattack
            if (Shared.Attacktype == 1)
            {
                // calculate direction
                Vector3 direction = c.collider.transform.position - transform.position;
                direction.y = direction.y + 1.1f;
                vehicleRb.AddForce(direction * 300000f);
                vehicleRb.AddTorque(direction * 300000f);

                // make roadobjects non kinematic
                foreach (Transform car in c.collider.transform)
                {
                    if (car.GetComponent<Rigidbody>())
                    {
                        car.GetComponent<Rigidbody>().isKinematic = false;
                    }
                }

            }
            if (Shared.Attacktype == 2)
            {
                // calculate direction
                Vector3 direction = c.collider.transform.position - transform.position;
                // if disturbed traffic
                if (c.collider.GetComponent<disturbedTafic>().mental)
                {
                    // set direction down
                    direction = Vector3.down;
                    vehicleRb.AddForce(direction * 600000f);
                    vehicleRb.AddTorque(direction * 450000f);
                    // disable mental
                    c.collider.GetComponent<disturbedTafic>().mental = false;
                }
                // if not disturbed traffic
                else
                {
                    // Subtracting 10 drives the push into the ground; an offset of (2, 0, 3)
                    // becomes (2, -10, 3), giving a force of (3600000, -18000000, 5400000).
                    direction.y = direction.y - 10f;
                    vehicleRb.AddForce(direction * 1800000f);
                    vehicleRb.AddTorque(direction * 900000f);
                }

                // loop through all roadobjects and make them non kinematic
                foreach (Transform car in c.collider.transform)
                {
                    if (car.GetComponent<Rigidbody>())
                    {
                        print(car.name);
                        car.GetComponent<Rigidbody>().isKinematic = false;
                        // Only this attack type also removes the freed child objects, five seconds
                        // later.
                        Destroy(car.gameObject, 5f);
                    }

                }
            }
            if (Shared.Attacktype == 3)
            {
                // The car's parent becomes a child of this object so it moves with the strike; the
                // trigger collider and kinematic body keep it from colliding or falling while
                // carried.
                Collidingobj = c.collider.transform.parent.gameObject;
                Collidingobj.transform.parent = gameObject.transform;

                Collidingobj.GetComponent<BoxCollider>().isTrigger = true;
                vehicleRb.isKinematic = true;

                Invoke("throwobj", .5f);
            }
            // if its not a bike throw attack disable
            if (Shared.Attacktype != 3)
            {
                gameObject.SetActive(false);
            }

        }


    }

    /// <summary>
    /// Releases the carried car: unparents it, restores collision and physics, then throws it along
    /// the line from this object to the car, scaled by their distance.
    /// </summary>
    void throwobj()
    {
        Collidingobj.transform.parent = null;
        // calculate direction
        Vector3 direction = Collidingobj.transform.position - transform.position;
        Collidingobj.GetComponentInChildren<BoxCollider>().isTrigger = false;
        Collidingobj.GetComponentInChildren<Rigidbody>().isKinematic = false;
        Collidingobj.GetComponentInChildren<Rigidbody>().AddForce(direction * 1800000f);
        Collidingobj.GetComponent<Rigidbody>().AddTorque(direction * 900000f);
    }

}
