// Stand-in for the Unity engine, which is not rebuilt here: a plain scene of live objects whose
// behaviours are run frame by frame, with only the members that src/, the example and the tests
// call. No rendering, no physics simulation (what physics delivers is sent with SendMessage), and
// positions follow their parents by translation only. Host is the one running the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What only a host does: steps frames, releases a key, clears the scene.</summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<(Object obj, double due)> destroys = new();
        internal static int frame;
        internal static bool quit;
        internal static KeyCode? releasedKey;
        internal static int releasedFrame;
        internal static double time;
        /// <summary>
        /// Every frame here is 0.02 seconds of real time, so Run(1) steps 50 frames, and deltaTime
        /// is this step times timeScale; in Unity, deltaTime is measured from real frame times and
        /// varies from frame to frame.
        /// </summary>
        internal const float step = 0.02f;

        /// <summary>Runs the frames of that many seconds; false once the game has quit.</summary>
        public static bool Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / step); n > 0 && !quit; n--) Frame();
            return !quit;
        }

        public static void ReleaseKey(KeyCode key)
        {
            releasedKey = key;
            releasedFrame = frame + 1;
        }

        public static void Clear()
        {
            foreach (var o in objects.ToArray()) Object.DestroyNow(o);
            invokes.Clear();
            coroutines.Clear();
            destroys.Clear();
            frame = 0;
            time = 0;
            Time.timeScale = 1f;
            quit = false;
            releasedKey = null;
            PlayerPrefs.DeleteAll();
            AdUnits.loaded.Clear();
            OnePF.OpenIAB.owned.Clear();
            OnePF.OpenIAB.paid.Clear();
        }

        static IEnumerable<Behaviour> Live() =>
            objects.ToArray().Where(o => o && o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Behaviour>().ToArray()).Where(b => b);

        static void Frame()
        {
            frame++;
            time += Time.deltaTime;
            foreach (var b in Live().Where(b => !b.awake))
            {
                b.awake = true;
                b.Send("Awake");
                if (b.enabled) b.Send("OnEnable");
            }
            foreach (var b in Live().Where(b => b.enabled && !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in Live().Where(b => b.enabled && b.started)) b.Send("Update");
            foreach (var c in coroutines.ToArray().Where(c => c.frame < frame)) c.Resume();
            foreach (var i in invokes.Where(i => i.due <= time + 1e-6).ToArray())
            {
                invokes.Remove(i);
                i.owner.Send(i.method);
            }
            foreach (var d in destroys.Where(d => d.due <= time + 1e-6).ToArray())
            {
                destroys.Remove(d);
                Object.DestroyNow(d.obj);
            }
        }
    }

#pragma warning disable CS0660, CS0661
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a ? !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>A copy of a prefab's object (its components are not copied: the prefabs
        /// here are blank placeholders), active as the original is.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Only the name, tag, active state, position and rotation reach the copy; Unity's
            // Instantiate clones the whole object, with every component and every child, which
            // this stub leaves out.
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.activeSelf = original.activeSelf;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            // With no delay the object is destroyed at once, within the calling code. Unity
            // instead destroys it after the current Update loop, so in Unity it stays alive for
            // the rest of that frame.
            if (t <= 0f) DestroyNow(obj);
            else Host.destroys.Add((obj, Host.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform) DestroyNow(child.gameObject);
                foreach (var b in g.components.OfType<Behaviour>())
                    if (b.awake && b.enabled && g.activeInHierarchy) b.Send("OnDisable");
                foreach (var part in g.components) part.destroyed = true;
                g.transform.parent = null;
                Host.objects.Remove(g);
            }
            else if (obj is Component component) component.gameObject.components.Remove(component);
            obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // There is one scene and no scene loading: every object stays.
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) =>
            Host.objects.Where(o => o && (includeInactive || o.activeInHierarchy))
                .SelectMany(o => o.components.Prepend<Object>(o)).OfType<T>().ToArray();
    }
#pragma warning restore CS0660, CS0661

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            if (!value)
                foreach (var b in components.OfType<Behaviour>().Where(b => b.awake && b.enabled)) b.Send("OnDisable");
            activeSelf = value;
            if (value)
                foreach (var b in components.OfType<Behaviour>().Where(b => b.awake && b.enabled)) b.Send("OnEnable");
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T found) return found;
            return default;
        }

        /// <summary>
        /// The search goes into children whether they are active or not. Unity's
        /// GetComponentInChildren, with includeInactive left false, skips inactive child objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            if (GetComponent<T>() is T found) return found;
            foreach (Transform child in transform)
                if (child.gameObject.GetComponentInChildren<T>() is T inChild) return inChild;
            return default;
        }

        /// <summary>Calls the named method on the object's behaviours, as physics and the
        /// native plug-ins do; an inactive object gets nothing.</summary>
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            // A behaviour that lacks the method is skipped without a word. Unity's SendMessage,
            // with its default RequireReceiver option, logs an error when no component has the
            // method.
            foreach (var b in components.OfType<Behaviour>().ToArray()) b.Send(methodName, value);
        }

        public static GameObject FindGameObjectWithTag(string tag) =>
            FindObjectsOfType<GameObject>().FirstOrDefault(o => o.tag == tag);

        public static GameObject Find(string name) =>
            FindObjectsOfType<GameObject>().FirstOrDefault(o => o.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new();
        Transform parentTransform;
        Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        /// <summary>Turns the forward axis toward the target.</summary>
        public void LookAt(Transform target) =>
            rotation = Quaternion.FromToRotation(Vector3.forward, target.position - position);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class Behaviour : Component
    {
        internal bool awake, started;
        public bool enabled = true;

        /// <summary>Calls the named method, private too, as the engine calls its messages.</summary>
        internal void Send(string method, object arg = null)
        {
            var m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (this && m != null)
                m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Host.time + time));

        /// <summary>Runs the routine to its first yield now; `yield return null` resumes it
        /// next frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine, frame = Host.frame };
            Host.coroutines.Add(c);
            c.Resume();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Host.coroutines.Where(c => ReferenceEquals(c.owner, this)).ToArray()) c.Stop();
        }

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        bool stopped;

        internal void Resume()
        {
            // Only a destroyed owner ends the routine. Unity also stops a behaviour's coroutines
            // when its object is deactivated, and this stub's SetActive does not.
            if (stopped || !owner || !routine.MoveNext() || stopped) Stop();
        }

        internal void Stop()
        {
            stopped = true;
            Host.coroutines.Remove(this);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 down => new(0, -1, 0);
        public static Vector3 forward => new(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var toTarget = target - current;
            return toTarget.magnitude <= maxDistanceDelta ? target : current + toTarget.normalized * maxDistanceDelta;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new(0, 0, 0, 1);

        /// <summary>The shortest rotation that turns fromDirection into toDirection.</summary>
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            var from = fromDirection.normalized;
            var to = toDirection.normalized;
            float dot = Vector3.Dot(from, to);
            if (dot < -0.99999f)
            {
                // Opposite directions: half a turn about any axis square to them.
                var axis = Vector3.Cross(new Vector3(1, 0, 0), from);
                if (axis.magnitude < 1e-5f) axis = Vector3.Cross(Vector3.up, from);
                axis = axis.normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0);
            }
            var c = Vector3.Cross(from, to);
            var q = new Quaternion(c.x, c.y, c.z, 1 + dot);
            float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n < 1e-5f ? identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
    }

    public static class Random
    {
        static System.Random random = new();

        public static void InitState(int seed) => random = new System.Random(seed);

        /// <summary>The int overload excludes max, and gives min when max is not above it.</summary>
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Next(), Next(), Next());
                while (v.magnitude > 1f);
                return v;
            }
        }

        static float Next() => (float)(random.NextDouble() * 2 - 1);
    }

    public static class Time
    {
        /// <summary>Every frame lasts the same real time; game time runs at timeScale.</summary>
        public static float deltaTime => Host.step * timeScale;
        public static float timeScale = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// The values live in memory only and last until DeleteAll or until the process ends.
        /// Unity's PlayerPrefs writes them to disk and also stores floats and strings.
        /// </summary>
        static readonly Dictionary<string, int> ints = new();

        public static int GetInt(string key) => ints.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        /// <summary>True in the one frame after the host released the key.</summary>
        public static bool GetKeyUp(KeyCode key) => Host.releasedKey == key && Host.releasedFrame == Host.frame;
    }

    public static class Application
    {
        /// <summary>Tells the host to stop running frames.</summary>
        public static void Quit() => Host.quit = true;
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
    }

    public class Animation : Behaviour
    {
        /// <summary>The clip faded to last.</summary>
        public string playing { get; private set; }

        public void CrossFade(string animation) => playing = animation;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>The clip played last.</summary>
        public AudioClip played { get; private set; }

        public void PlayOneShot(AudioClip clip) => played = clip;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public float mass = 1f;
        public Vector3 velocity, angularVelocity;

        /// <summary>No simulation: a non-kinematic body's velocity takes the push at once.</summary>
        public void AddForce(Vector3 force)
        {
            // The whole force, divided by mass, goes into velocity at once, as Unity's
            // ForceMode.Impulse would do. Unity's default ForceMode.Force scales it by the physics
            // step, so a push of 10 on mass 1 adds 0.2 there at a 0.02 step, but adds 10 here.
            if (!isKinematic) velocity += force / mass;
        }

        public void AddTorque(Vector3 torque)
        {
            if (!isKinematic) angularVelocity += torque / mass;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    /// <summary>What a contact delivers to OnCollisionEnter and OnCollisionExit.</summary>
    public class Collision
    {
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public ContactPoint[] contacts { get; }

        public Collision(Collider collider, Vector3 point, Vector3 normal)
        {
            this.collider = collider;
            contacts = new[] { new ContactPoint { point = point, normal = normal } };
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Moves its object straight toward the destination at speed each frame, until
    /// within stoppingDistance; not while stopped.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance, baseOffset;
        public Vector3 destination { get; private set; }
        public bool isStopped { get; private set; }
        bool hasPath;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return hasPath = true;
        }

        public void Stop() => isStopped = true;
        public void Resume() => isStopped = false;

        void Update()
        {
            if (hasPath && !isStopped && Vector3.Distance(transform.position, destination) > stoppingDistance)
                transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    /// <summary>The navigation mesh is flat ground at y = 0, everywhere.</summary>
    public static class NavMesh
    {
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0, sourcePosition.z) };
            return Math.Abs(sourcePosition.y) <= maxDistance;
        }
    }
}
