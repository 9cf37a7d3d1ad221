// A plain stand-in for the Unity engine, the host of the scripts in src/: the members that they
// call, a player loop, a plain physics step and input set by the host. No rendering, no sound.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public virtual string name { get; set; }
        /// <summary>
        /// Only a null reference is false here, unlike Unity, where a destroyed object also tests
        /// as false.
        /// </summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null);
    }

    public class GameObject : Object {
        internal static List<GameObject> All = new List<GameObject>();
        internal List<Component> Components = new List<Component>();
        public Transform transform;

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            All.Add(this);
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Only the object itself and its direct children are searched, whereas Unity's
        /// GetComponentInChildren searches all descendants.
        /// </summary>
        public T GetComponentInChildren<T>() => All.Where(g => g == this || g.transform.parent == transform)
            .OrderBy(g => g != this).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

        /// <summary>
        /// Any object in the scene list can be found by its exact name, whereas Unity's Find skips
        /// inactive objects and reads a name containing "/" as a path.
        /// </summary>
        public static GameObject Find(string name) => All.Find(g => g.name == name);
    }

    public class Component : Object {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component {
        /// <summary>
        /// Position is a field here, so a caller can assign one coordinate in place; in Unity it is
        /// a property that returns a copy, and such an assignment does not compile.
        /// </summary>
        public Vector3 position;
        public Transform parent;
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool Started;

        // Messages reach a script's methods by name, private ones too.
        internal void Send(string methodName, params object[] arguments) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, arguments);

        public void Invoke(string methodName, float time) =>
            PlayerLoop.Pending.Add((PlayerLoop.Frame + (int)MathF.Round(time / PlayerLoop.Step), this, methodName));
    }

    /// <summary>
    /// The host's own player loop, not Unity's API: each frame calls Start on new scripts, then
    /// FixedUpdate, the physics step, Update and the Invokes that fall due.
    /// </summary>
    public static class PlayerLoop {
        public const float Step = 0.02f;
        public static int Frame;
        public static float Time => Frame * Step;
        internal static List<(int Frame, MonoBehaviour Script, string Method)> Pending = new List<(int, MonoBehaviour, string)>();

        public static void Run(float seconds) {
            for (int n = (int)MathF.Round(seconds / Step); n > 0; n--) {
                Frame++;
                Input.NextFrame();
                foreach (MonoBehaviour script in Scripts().Where(s => !s.Started)) {
                    script.Started = true;
                    script.Send("Start");
                }
                Send("FixedUpdate");
                Physics.Step();
                Send("Update");
                for (var due = Pending.Find(p => p.Frame <= Frame); due.Script; due = Pending.Find(p => p.Frame <= Frame)) {
                    Pending.Remove(due);
                    due.Script.Send(due.Method);
                }
            }
        }

        // A script whose scene was unloaded during this frame gets no more messages.
        private static void Send(string methodName) {
            foreach (MonoBehaviour script in Scripts()) {
                // A script's enabled flag is not checked, unlike Unity, which does not call
                // FixedUpdate or Update on a disabled behaviour.
                if (GameObject.All.Contains(script.gameObject)) script.Send(methodName);
            }
        }

        private static List<MonoBehaviour> Scripts() => GameObject.All.SelectMany(g => g.Components).OfType<MonoBehaviour>().ToList();
    }

    // The host stands in for the gamepads: it sets the joystick names and axes and presses buttons,
    // each down in the next frame only.
    public static class Input {
        public static string[] JoystickNames = new string[0];
        public static Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static HashSet<string> Pressed = new HashSet<string>(), Down = new HashSet<string>();

        public static void Press(string buttonName) => Pressed.Add(buttonName);

        public static void Reset() {
            JoystickNames = new string[0];
            Axes.Clear();
            Pressed.Clear();
        }

        internal static void NextFrame() {
            Down = Pressed;
            Pressed = new HashSet<string>();
        }

        /// <summary>
        /// An axis that was never set reads as 0 here, unlike Unity, which throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => Axes.GetValueOrDefault(axisName);
        public static bool GetButtonDown(string buttonName) => Down.Contains(buttonName);
        public static string[] GetJoystickNames() => JoystickNames;
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0 ? this * (1 / magnitude) : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public static class Mathf {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Random {
        private static System.Random Generator = new System.Random();
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)Generator.NextDouble() * (maxInclusive - minInclusive);
    }

    public record struct Color32(byte r, byte g, byte b, byte a);
    public enum TextAnchor { MiddleLeft, MiddleCenter }
    public enum ForceMode { Force, VelocityChange }

    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    public class Rigidbody : Component {
        public Vector3 velocity;
        public bool isKinematic;

        // Force acts for one step on a mass of 1; VelocityChange is added to velocity as it is.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
            if (!isKinematic) velocity = velocity + (mode == ForceMode.Force ? force * PlayerLoop.Step : force);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) {
            float distance = (transform.position - explosionPosition).magnitude;
            Vector3 direction = (transform.position - explosionPosition - Vector3.down * upwardsModifier).normalized;
            if (distance < explosionRadius) AddForce(direction * (explosionForce * (1 - distance / explosionRadius)), mode);
        }
    }

    public abstract class Collider : Behaviour {
        internal abstract Vector3 ClosestPoint(Vector3 point);
        internal bool Contains(Vector3 point) => (ClosestPoint(point) - point).magnitude < 1e-4f;
    }

    public class SphereCollider : Collider {
        public float radius = 0.5f;

        internal override Vector3 ClosestPoint(Vector3 point) =>
            transform.position + (point - transform.position).normalized * MathF.Min(radius, (point - transform.position).magnitude);
    }

    public class BoxCollider : Collider {
        public Vector3 size = new Vector3(1, 1, 1);

        internal override Vector3 ClosestPoint(Vector3 point) {
            Vector3 low = transform.position - size * 0.5f, high = transform.position + size * 0.5f;
            return new Vector3(Math.Clamp(point.x, low.x, high.x), Math.Clamp(point.y, low.y, high.y), Math.Clamp(point.z, low.z, high.z));
        }
    }

    public struct RaycastHit {
        public Transform transform;
    }

    public struct ContactPoint {
        public Vector3 point;
    }

    public class Collision {
        public Collider collider;
        public ContactPoint[] contacts;
    }

    public static class Physics {
        private static HashSet<(Collider, Collider)> Touching = new HashSet<(Collider, Collider)>();

        private static List<T> Colliders<T>() where T : Collider =>
            GameObject.All.Select(g => g.GetComponent<T>()).Where(c => c && c.enabled).ToList();

        // Walks the ray in hundredths; a collider that holds the ray's start is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
            List<Collider> colliders = Colliders<Collider>().FindAll(c => !c.Contains(origin));
            Collider hit = null;
            for (float distance = 0; distance <= maxDistance && !hit; distance += 0.01f) {
                hit = colliders.Find(c => c.Contains(origin + direction.normalized * distance));
            }
            hitInfo = new RaycastHit { transform = hit ? hit.transform : null };
            return hit;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Colliders<Collider>().Where(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();

        // Gravity and velocity move the bodies that are not kinematic, a falling sphere that reaches a
        // box stays on its top, and spheres that begin to touch are sent OnCollisionEnter.
        internal static void Step() {
            List<BoxCollider> boxes = Colliders<BoxCollider>();
            foreach (Rigidbody body in GameObject.All.Select(g => g.GetComponent<Rigidbody>()).Where(b => b && !b.isKinematic)) {
                body.velocity.y -= 9.81f * PlayerLoop.Step;
                body.transform.position = body.transform.position + body.velocity * PlayerLoop.Step;
                SphereCollider sphere = body.GetComponent<SphereCollider>();
                if (!sphere || !sphere.enabled) continue;
                foreach (BoxCollider box in boxes) {
                    if (body.velocity.y > 0 || !box.Contains(body.transform.position + Vector3.down * sphere.radius)) continue;
                    body.transform.position.y = box.transform.position.y + box.size.y / 2 + sphere.radius;
                    body.velocity.y = 0;
                }
            }
            List<SphereCollider> spheres = Colliders<SphereCollider>();
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            foreach (SphereCollider a in spheres) {
                foreach (SphereCollider b in spheres.Where(b => b != a && (a.transform.position - b.transform.position).magnitude < a.radius + b.radius)) {
                    touching.Add((a, b));
                    if (Touching.Contains((a, b))) continue;
                    Collision collision = new Collision { collider = b, contacts = new[] { new ContactPoint { point = a.ClosestPoint(b.transform.position) } } };
                    a.gameObject.Components.OfType<MonoBehaviour>().ToList().ForEach(s => s.Send("OnCollisionEnter", collision));
                }
            }
            Touching = touching;
        }
    }

    public class MeshRenderer : Behaviour { }

    public class AudioSource : Component {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Once Play is called, isPlaying stays true, unlike Unity, where it turns false when the
        /// clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour {
        // The triggers set so far, for the host to read.
        public List<string> Triggers = new List<string>();
        public void SetTrigger(string name) => Triggers.Add(name);
    }

    public class ParticleSystem : Component {
        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule { System = this };
        internal float SimulationSpeed = 1;
        public void Play() => isPlaying = true;

        public struct MainModule {
            internal ParticleSystem System;
            public float simulationSpeed { get => System.SimulationSpeed; set => System.SimulationSpeed = value; }
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
        public Color32 color;
        public TextAnchor alignment;
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        // The scenes that the host builds, by name.
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        /// <summary>
        /// The scene is replaced at once, unlike Unity, where LoadScene completes in the next
        /// frame.
        /// </summary>
        public static void LoadScene(string sceneName) {
            GameObject.All.Clear();
            PlayerLoop.Pending.Clear();
            Scenes[sceneName]();
        }
    }
}
