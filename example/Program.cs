// The engine's part, so that a person can play the game: builds the objects a scene would
// hold, runs the stand-in engine's frames, and turns commands read from standard input into the
// buttons, keys and contacts that Unity would deliver. Each command but show runs one frame after it.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;

// The ad and purchase objects come first, as in a menu scene, and stay for the play scene.
Make("ApplovinRewarded").AddComponent<ADManager>();
// Kept in a variable so the buy commands can call its purchase methods later.
var purchases = Make("InappPurchases").AddComponent<InappPurchases>();
Make("StartAppBackPlugin").AddComponent<StartAppBackPlugin>();
// One frame runs here so the ad and purchase components start before any play objects exist; the
// returned flag is not checked until the main loop.
Host.Run(Time.deltaTime);

var prefabs = Make("prefabs");
// Deactivated so the effect objects parented under it stay inactive in the hierarchy.
prefabs.SetActive(false);

var player = Make("Player", "Player");
player.AddComponent<Animator>();
// The hand sits one unit up and one unit ahead of the player as its child; Make sets the parent
// before the position, so (0, 1, 1) is a world position.
var hand = Make("RightHand", "hand", new Vector3(0, 1, 1), player.transform);
var handCollider = hand.AddComponent<BoxCollider>();
var attack = hand.AddComponent<Attack>();
attack.hittenv = Make("hittenv", parent: prefabs.transform);
attack.hittrafic = Make("hittrafic", parent: prefabs.transform);
attack.fire = Make("fire", parent: prefabs.transform);
// Range(1, 4) yields 1 through 4, giving four clips named carhit1 to carhit4.
attack.carHit = Enumerable.Range(1, 4).Select(n => new AudioClip { name = "carhit" + n }).ToArray();
// The hand starts off, so the hit, leave and touch commands report no contact until something
// turns it on.
hand.SetActive(false);
// The attack and throw commands reach this manager as the first GameManager found.
Make("GameManager").AddComponent<GameManager>().righthand = hand;

for (int n = 1; n <= 2; n++)
{
    // For n = 1 the vehicle stands at x = -2 and for n = 2 at x = 2, each with a route from z = 40
    // back to z = 4.
    var vehicle = Make("Vehicle" + n, at: new Vector3(n * 4 - 6, 0, 4));
    vehicle.AddComponent<SWS.splineMove>().waypoints = new[] { new Vector3(n * 4 - 6, 0, 40), new Vector3(n * 4 - 6, 0, 4) };
    vehicle.AddComponent<BoxCollider>();
    vehicle.AddComponent<Rigidbody>().isKinematic = true;
    var car = Make("Car" + n, "Car", vehicle.transform.position, vehicle.transform);
    // Only Car2 is marked mental.
    car.AddComponent<disturbedTafic>().mental = n == 2;
    car.AddComponent<AudioSource>();
    var body = car.AddComponent<Rigidbody>();
    body.isKinematic = true;
    body.mass = 1500;
    car.AddComponent<BoxCollider>();
    // The road object is placed one unit above its car.
    Make("RoadObject" + n, at: car.transform.position + Vector3.up, parent: car.transform).AddComponent<Rigidbody>().isKinematic = true;
}

for (int n = 1; n <= 2; n++)
{
    // Citizen1 stands at x = -60 and Citizen2 at x = 60; only Citizen2 starts with playerfound
    // set.
    var citizen = Make("Citizen" + n, "People", new Vector3(n == 1 ? -60 : 60, 0, 0));
    citizen.AddComponent<Animation>();
    citizen.AddComponent<NavMeshAgent>();
    citizen.AddComponent<AudioSource>();
    citizen.AddComponent<BoxCollider>();
    var ai = citizen.AddComponent<Citizens>();
    ai.walkspeed = 2;
    ai.runspeed = 6;
    ai.playerfound = n == 2;
    citizen.AddComponent<bl_MiniMapItem>();
}

Make("Ground", "environment").AddComponent<BoxCollider>();
var engine = Make("EngineBlock", at: new Vector3(0, 1, 2));
engine.AddComponent<BoxCollider>().isTrigger = true;
// The engine is given the same fire object as the attack.
engine.AddComponent<Engine>().fire = attack.fire;
var foot = Make("Foot", at: Vector3.zero, parent: player.transform);
foot.AddComponent<BoxCollider>().isTrigger = true;
foot.AddComponent<Foots>();

// A false result ends the loop below, and the game is then reported as quit.
var running = Host.Run(Time.deltaTime);
string line;
while (running && (line = Console.ReadLine()) != null)
{
    // Empty entries are dropped, so repeated spaces still split cleanly and a blank line is
    // skipped.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    // Passing true includes inactive objects, so hidden prefabs can be targeted; the first object
    // with a matching name wins, and the target is null when no name is given.
    var target = words.Length > 1 ? Object.FindObjectsOfType<GameObject>(true).FirstOrDefault(o => o.name == words[1]) : null;
    Console.WriteLine("> " + line);
    switch (words[0])
    {
        case "attack" when words.Length == 2:
            Object.FindObjectsOfType<GameManager>()[0].Click_On_Attack(Number(words[1]));
            break;
        case "throw":
            Object.FindObjectsOfType<GameManager>()[0].Click_On_throw();
            break;
        // This case must stay above the hit, leave and touch cases so they never get a null
        // target; continue skips the frame.
        case "hit" or "leave" or "touch" or "move" when target == null:
            Console.WriteLine("no object named " + (words.Length > 1 ? words[1] : "(none)"));
            continue;
        case "hit" or "leave":
            if (!hand.activeInHierarchy) Console.WriteLine("the hand is off: no contact");
            // For hit and leave the message is sent whether or not the note above is printed;
            // touch sends nothing when the hand is off.
            hand.SendMessage(words[0] == "hit" ? "OnCollisionEnter" : "OnCollisionExit",
                new Collision(target.GetComponent<Collider>(), target.transform.position, Vector3.up));
            break;
        case "touch":
            if (!hand.activeInHierarchy) Console.WriteLine("the hand is off: no contact");
            else target.SendMessage("OnTriggerEnter", handCollider);
            break;
        // With any other word count, move falls through to the unknown command reply.
        case "move" when words.Length == 5:
            target.transform.position = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
            break;
        case "wait" when words.Length == 2:
            // The given seconds run as one step, and the usual frame then follows below.
            running = Host.Run(Number(words[1]));
            break;
        case "rewarded":
            Object.FindObjectsOfType<ADManager>()[0].ShowRewardedAd();
            break;
        case "back":
            ADManager.BackPress();
            break;
        case "failed":
            ADManager.Failed();
            break;
        case "cleared":
            ADManager.Cleared();
            break;
        case "paused":
            ADManager.Paused();
            break;
        case "interstitial":
            ADManager.showInterstitial = true;
            break;
        case "buy" when words.Length == 2 && words[1] == "removeads":
            purchases.PurchaseRemoveAds();
            break;
        case "buy" when words.Length == 2 && words[1] == "levels":
            purchases.PurchaseLevelsUnlock();
            break;
        case "key" when words.Length == 2 && words[1] == "Escape":
            Host.ReleaseKey(KeyCode.Escape);
            break;
        case "show":
            // Lists every object, inactive ones too, and skips the frame through continue.
            foreach (var o in Object.FindObjectsOfType<GameObject>(true)) Console.WriteLine(Describe(o));
            Console.WriteLine("PlayerPrefs RemoveAD=" + PlayerPrefs.GetInt("RemoveAD"));
            continue;
        default:
            Console.WriteLine("unknown command: " + line);
            continue;
    }
    // The && stops any further frame once the game has quit.
    running = running && Host.Run(Time.deltaTime);
    if (words[0] is "attack" or "throw" or "wait") Console.WriteLine(Describe(player) + "\n" + Describe(hand));
    if (words[0] is "hit" or "leave" or "touch" or "move") Console.WriteLine(Describe(target));
}
if (!running) Console.WriteLine("the game quit");

static GameObject Make(string name, string tag = "Untagged", Vector3 at = default, Transform parent = null)
{
    // The tag is set at creation, so every made object carries either a given tag or "Untagged".
    var made = new GameObject(name) { tag = tag };
    made.transform.parent = parent;
    made.transform.position = at;
    return made;
}

// The invariant culture makes "1.5" parse the same under any system locale; text that is not a
// number throws.
static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

/// <summary>One line: the object and what can be seen of its components.</summary>
static string Describe(GameObject o)
{
    var text = $"{o.name} [{o.tag}] {(o.activeInHierarchy ? "active" : "inactive")} at {o.transform.position}";
    // An unrotated transform has w = 1, so the rotation is shown only once the object has turned.
    if (o.transform.rotation.w < 1) text += " turned " + o.transform.rotation;
    foreach (var c in o.GetComponents<Component>())
        text += c switch
        {
            Animator a => " | Animator " + string.Join(", ", a.parameters.Select(p => p.Key + "=" + p.Value)),
            Animation a => $" | Animation {a.playing} enabled={a.enabled}",
            Rigidbody r => $" | Rigidbody kinematic={r.isKinematic} velocity={r.velocity}",
            NavMeshAgent a => $" | NavMeshAgent to {a.destination} stopped={a.isStopped}",
            Citizens a => " | Citizens " + a.activeState,
            SWS.splineMove s => " | splineMove moving=" + s.moving,
            disturbedTafic d => $" | disturbedTafic firstAttack={d.firstAttack} mental={d.mental}",
            AudioSource s => " | AudioSource played " + (s.played ? s.played.name : "nothing"),
            Collider { isTrigger: true } => " | trigger",
            _ => ""
        };
    // Enumerating a Transform yields only its direct children, so grandchildren are not listed.
    var children = o.transform.Cast<Transform>().Select(t => t.name).ToArray();
    return children.Length == 0 ? text : text + " | children " + string.Join(", ", children);
}
