/*
 * Tests the player's melee and throw: GameManager buttons set Shared.Attacktype and animator
 * parameters and switch the right-hand object on for a timed window. While active, the hand's
 * Attack component reacts to collisions sent by Hit: it spawns effect clones, pushes vehicles off
 * their spline path, and takes citizens down. Engine spawns a fire clone on trigger contact. The
 * constructor builds the player, an inactive hand holding three effect objects and four car-hit
 * clips, and a GameManager pointing at that hand, then runs one frame. Velocities are compared
 * through Vector3.ToString, which rounds to two decimals.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests : SceneTest
{
    readonly GameObject player, hand;
    readonly Animator animator;
    readonly GameManager manager;

    public CombatTests()
    {
        player = Make("Player", "Player");
        animator = player.AddComponent<Animator>();
        // The hand's position is the origin of every push direction checked below.
        hand = Make("RightHand", "hand", new Vector3(0, 1, 1));
        hand.AddComponent<BoxCollider>();
        var attack = hand.AddComponent<Attack>();
        attack.hittenv = Make("hittenv");
        attack.hittrafic = Make("hittrafic");
        attack.fire = Make("fire");
        // Four clips named carhit1 to carhit4; EveryHitClipCanPlay expects all four to be picked.
        attack.carHit = Enumerable.Range(1, 4).Select(n => new AudioClip { name = "carhit" + n }).ToArray();
        // The hand starts off; only the button timing or a test turns it on, and a hit turns it
        // off again.
        hand.SetActive(false);
        manager = Make("GameManager").AddComponent<GameManager>();
        manager.righthand = hand;
        Host.Run(Time.deltaTime);
    }

    /// <summary>A vehicle on its path: the parent, and its child tagged Car with a road object.</summary>
    static GameObject Vehicle(bool mental)
    {
        // The vehicle parent and its Car child share (0, 0, 3); the Load grandchild sits at (0, 1,
        // 3) and is later found by name. The bodies start kinematic, so a hit shows itself by
        // making them dynamic.
        var vehicle = Make("Vehicle", at: new Vector3(0, 0, 3));
        vehicle.AddComponent<SWS.splineMove>();
        vehicle.AddComponent<BoxCollider>();
        vehicle.AddComponent<Rigidbody>().isKinematic = true;
        var car = Make("Car", "Car", vehicle.transform.position);
        car.transform.parent = vehicle.transform;
        car.AddComponent<disturbedTafic>().mental = mental;
        car.AddComponent<AudioSource>();
        car.AddComponent<Rigidbody>().isKinematic = true;
        car.AddComponent<BoxCollider>();
        var load = Make("Load", at: new Vector3(0, 1, 3));
        load.transform.parent = car.transform;
        load.AddComponent<Rigidbody>().isKinematic = true;
        return car;
    }

    /// <summary>
    /// The contact point is the target's position; the default normal is zero, which only the
    /// ground test changes.
    /// </summary>
    void Hit(GameObject target, Vector3 normal = default) =>
        hand.SendMessage("OnCollisionEnter", new Collision(target.GetComponent<Collider>(), target.transform.position, normal));

    [Theory]
    [InlineData(0, 0.5f)]
    [InlineData(1, 0.3f)]
    [InlineData(2, 1f)]
    [InlineData(5, -1f)]
    public void AttackButtonOpensTheHandFromItsDelayUntilOneAndAHalfSeconds(float type, float opens)
    {
        // Opening delays: type 0 opens at 0.5 s, type 1 at 0.3 s, type 2 at 1 s, and any other
        // type, such as 5, never opens. Every window closes 1.5 s after the click.
        manager.Click_On_Attack(type);
        Assert.Equal(type, Shared.Attacktype);
        Assert.Equal(type, animator.parameters["attacktype"]);
        Assert.Equal(true, animator.parameters["Attack"]);
        if (opens < 0)
        {
            Host.Run(2f);
            Assert.False(hand.activeSelf);
            return;
        }
        // For type 1 the hand is still off at 0.26 s, on at 0.32 s with Attack reset, still on at
        // 1.46 s, and off at 1.52 s.
        Host.Run(opens - 0.04f);
        Assert.False(hand.activeSelf);
        Host.Run(0.06f);
        Assert.True(hand.activeSelf);
        Assert.Equal(false, animator.parameters["Attack"]);
        Host.Run(1.44f - opens);
        Assert.True(hand.activeSelf);
        Host.Run(0.06f);
        Assert.False(hand.activeSelf);
    }

    [Fact]
    public void ThrowButtonRaisesThrowForATenthAndOpensTheHandAtOnce()
    {
        // Throw uses attack type 3 and opens the hand within 0.04 s; Throw stays raised until
        // about 0.1 s and the hand closes at 1.5 s like the other attacks.
        manager.Click_On_throw();
        Assert.Equal(3f, Shared.Attacktype);
        Assert.Equal(true, animator.parameters["Throw"]);
        Host.Run(0.04f);
        Assert.True(hand.activeSelf);
        Host.Run(0.1f);
        Assert.Equal(false, animator.parameters["Throw"]);
        Host.Run(1.32f);
        Assert.True(hand.activeSelf);
        Host.Run(0.06f);
        Assert.False(hand.activeSelf);
    }

    [Fact]
    public void GroundHitLeavesTheEffectTurnedToTheNormalAndTurnsTheHandOff()
    {
        var ground = Make("Ground", "environment", new Vector3(1, 0, 2));
        ground.AddComponent<BoxCollider>();
        hand.SetActive(true);
        Hit(ground, new Vector3(1, 0, 0));
        var effect = GameObject.Find("hittenv(Clone)");
        Assert.Equal("(1.00, 0.00, 2.00)", effect.transform.position.ToString());
        // This quaternion is a -90 degree turn about z, which carries the effect's up axis (0, 1,
        // 0) onto the normal (1, 0, 0); the position is the contact point.
        Assert.Equal("(0.00, 0.00, -0.71, 0.71)", effect.transform.rotation.ToString());
        Assert.False(hand.activeSelf);
    }

    [Fact]
    public void CitizenHitStopsItsAnimationTakesItsMarkerAndDestroysItThreeSecondsLater()
    {
        var citizen = Make("Citizen", "People");
        var animation = citizen.AddComponent<Animation>();
        citizen.AddComponent<BoxCollider>();
        citizen.AddComponent<bl_MiniMapItem>();
        // One frame lets the minimap item create its "Citizen marker" before the hit removes it.
        Host.Run(Time.deltaTime);
        Assert.NotNull(GameObject.Find("Citizen marker"));
        hand.SetActive(true);
        Hit(citizen);
        Assert.False(animation.enabled);
        Assert.Null(GameObject.Find("Citizen marker"));
        // The citizen still exists at 2.9 s and is destroyed by 3.1 s.
        Host.Run(2.9f);
        Assert.True(citizen);
        Host.Run(0.2f);
        Assert.False(citizen);
    }

    [Fact]
    public void KickPushesTheVehicleOffItsPathAndFreesItsLoad()
    {
        var car = Vehicle(false);
        manager.Click_On_Attack(0);
        // Kick opens at 0.5 s, so at 0.6 s the hand is active for the hit.
        Host.Run(0.6f);
        Hit(car);
        Assert.False(car.GetComponentInParent<SWS.splineMove>().moving);
        Assert.False(car.GetComponent<disturbedTafic>().firstAttack);
        Assert.NotNull(car.GetComponent<AudioSource>().played);
        Assert.NotNull(GameObject.Find("hittrafic(Clone)"));
        var body = car.GetComponent<Rigidbody>();
        Assert.False(body.isKinematic);
        // From the hand at (0, 1, 1) to the car at (0, 0, 3), lifted by 0.1.
        Assert.Equal("(0.00, -270000.00, 600000.00)", body.velocity.ToString());
        Assert.False(GameObject.Find("Load").GetComponent<Rigidbody>().isKinematic);
        Assert.False(hand.activeSelf);
    }

    [Fact]
    public void EveryHitClipCanPlay()
    {
        var car = Vehicle(false);
        manager.Click_On_Attack(1);
        var played = new HashSet<string>();
        // The hit turns the hand off, so it is switched back on each time; forty hits with the
        // seeded Random reach all four clips.
        for (int i = 0; i < 40; i++)
        {
            hand.SetActive(true);
            Hit(car);
            played.Add(car.GetComponent<AudioSource>().played.name);
        }
        Assert.Equal(4, played.Count);
    }

    [Fact]
    public void SlamDrivesAMentalVehicleStraightDownOnceThenDownAndAwayAndDestroysTheLoad()
    {
        var car = Vehicle(true);
        var body = car.GetComponent<Rigidbody>();
        var load = GameObject.Find("Load");
        manager.Click_On_Attack(2);
        // The slam opens at 1 s, so at 1.1 s the hand is active.
        Host.Run(1.1f);
        Hit(car);
        // A mental vehicle is driven straight down the first time, and the hit clears mental, so
        // the next slam takes the other path.
        Assert.Equal("(0.00, -600000.00, 0.00)", body.velocity.ToString());
        Assert.False(car.GetComponent<disturbedTafic>().mental);
        Assert.False(load.GetComponent<Rigidbody>().isKinematic);
        // Within five seconds of the first slam, the freed load has been destroyed.
        Host.Run(5f);
        Assert.False(load);

        // Zeroing the velocity lets the second reading show only what the second slam set.
        body.velocity = Vector3.zero;
        manager.Click_On_Attack(2);
        Host.Run(1.1f);
        Hit(car);
        // From the hand to the car, (0, -1, 2), pushed 10 lower.
        Assert.Equal("(0.00, -19800000.00, 3600000.00)", body.velocity.ToString());
    }

    [Fact]
    public void ThrowCarriesTheVehicleInTheHandThenReleasesAndPushesItHalfASecondLater()
    {
        var car = Vehicle(false);
        var vehicle = car.transform.parent.gameObject;
        manager.Click_On_throw();
        Host.Run(0.04f);
        // Hit at 0.04 s, while the throw has the hand open: the vehicle is parented to the hand,
        // its collider becomes a trigger, and the car body stays kinematic.
        Hit(car);
        Assert.Equal(hand.transform, vehicle.transform.parent);
        Assert.True(vehicle.GetComponent<BoxCollider>().isTrigger);
        Assert.True(car.GetComponent<Rigidbody>().isKinematic);
        Assert.True(hand.activeSelf);
        // At 0.56 s after the click the vehicle is released, made solid, and given (0, -1, 2)
        // scaled by 1800000.
        Host.Run(0.52f);
        Assert.Null(vehicle.transform.parent);
        Assert.False(vehicle.GetComponent<BoxCollider>().isTrigger);
        Assert.Equal("(0.00, -1800000.00, 3600000.00)", vehicle.GetComponent<Rigidbody>().velocity.ToString());
    }

    [Fact]
    public void HandEnteringAnEngineSetsAFireOnItForEachContact()
    {
        var engine = Make("Engine", at: new Vector3(0, 1, 2));
        engine.AddComponent<BoxCollider>().isTrigger = true;
        engine.AddComponent<Engine>().fire = GameObject.Find("fire");
        Host.Run(Time.deltaTime);
        // Each trigger entry by the hand collider adds one fire clone as a child at the engine's
        // position, so two entries give two fires.
        engine.SendMessage("OnTriggerEnter", hand.GetComponent<Collider>());
        engine.SendMessage("OnTriggerEnter", hand.GetComponent<Collider>());
        var fires = engine.transform.Cast<Transform>().ToArray();
        Assert.Equal(2, fires.Length);
        Assert.All(fires, f => Assert.Equal("fire(Clone)", f.name));
        Assert.All(fires, f => Assert.Equal("(0.00, 1.00, 2.00)", f.position.ToString()));
    }
}
