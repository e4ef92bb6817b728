// Stand-in for the engine's runtime (UnityEngine): the frame loop that sends the scripts' messages
// (Awake, OnEnable, OnDisable, Start, Update, OnCollisionEnter2D, OnDestroy), runs Invoke calls and
// coroutines, moves falling bodies, destroys objects and loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        /// <summary>
        /// The frame step in seconds: the GAME_STEP setting when it is given, else 0.01.
        /// </summary>
        public static readonly float Step = float.TryParse(Environment.GetEnvironmentVariable("GAME_STEP"), NumberStyles.Float, CultureInfo.InvariantCulture, out float step) ? step : 0.01f;
        public const float Gravity = 9.81f;

        public static readonly List<GameObject> roots = new List<GameObject>();
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string sceneName;
        public static double time;
        public static bool quit;

        private static string pendingScene;
        private static long frame;
        private static bool building;
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Call> calls = new List<Call>();
        private static readonly List<KeyValuePair<GameObject, double>> doomed = new List<KeyValuePair<GameObject, double>>();

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public long frame;
            public double until;
        }

        private class Call
        {
            public MonoBehaviour owner;
            public string method;
            public long frame;
            public double due;
        }

        /// <summary>
        /// Builds a scene whole, then wakes it, so every Awake of the scene sees it complete.
        /// </summary>
        public static void Build(string name, Action builder)
        {
            sceneName = name;
            building = true;
            builder();
            building = false;
            foreach (GameObject root in roots.ToList())
            {
                Refresh(root);
            }
        }

        /// <summary>
        /// Makes an object a prefab: out of the scene, with no messages, found by no search.
        /// </summary>
        public static GameObject Asset(GameObject go)
        {
            roots.Remove(go);
            go.asset = true;
            return go;
        }

        public static void LoadScene(string name)
        {
            if (scenes.ContainsKey(name))
            {
                pendingScene = name;
            }
            else
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded");
            }
        }

        public static IEnumerable<GameObject> AllObjects()
        {
            return roots.ToList().SelectMany(Tree).Where(go => !go.destroyed);
        }

        public static IEnumerable<GameObject> Tree(GameObject go)
        {
            return new[] { go }.Concat(go.transform.children.ToList().SelectMany(child => Tree(child.gameObject)));
        }

        private static bool InScene(GameObject go)
        {
            Transform top = go.transform;
            while (top.parent != null)
            {
                top = top.parent;
            }
            return !top.gameObject.asset && !top.gameObject.destroyed;
        }

        /// <summary>
        /// Sends Awake once, and OnEnable or OnDisable on each change, to the behaviours under go.
        /// </summary>
        public static void Refresh(GameObject go)
        {
            if (building)
            {
                return;
            }
            foreach (GameObject each in Tree(go).ToList())
            {
                bool active = each.activeInHierarchy && InScene(each);
                foreach (MonoBehaviour behaviour in each.components.OfType<MonoBehaviour>().ToList())
                {
                    if (active && !behaviour.awoken)
                    {
                        behaviour.awoken = true;
                        Send(behaviour, "Awake");
                    }
                    bool live = active && behaviour.enabled;
                    if (live != behaviour.live)
                    {
                        behaviour.live = live;
                        Send(behaviour, live ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }

        /// <summary>
        /// Calls a message by name, public or private; an exception is logged and play goes on.
        /// </summary>
        public static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        public static void LogException(Exception e)
        {
            // Only the exception's type and message are logged here; Unity logs its stack trace as
            // well.
            Debug.LogError(e.GetType().Name + ": " + e.Message);
        }

        public static void Frame()
        {
            frame++;
            // Each frame lasts the fixed Step scaled by timeScale, unlike Unity, where deltaTime
            // is the measured length of the last frame.
            Time.deltaTime = Step * Time.timeScale;
            time += Time.deltaTime;

            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (GameObject root in roots.ToList().Where(root => !root.keep))
                {
                    DestroyNow(root);
                }
                Build(name, scenes[name]);
            }

            List<MonoBehaviour> behaviours = AllObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.live && !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            MoveBodies();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.live && b.started))
            {
                Send(behaviour, "Update");
            }

            foreach (Call call in calls.Where(c => c.frame < frame && c.due <= time + 1e-6).ToList())
            {
                if (calls.Remove(call) && !call.owner.destroyed)
                {
                    Send(call.owner, call.method);
                }
            }
            foreach (Routine routine in routines.ToList())
            {
                // Only destruction ends a routine in this stub; Unity also stops a behaviour's
                // coroutines when its game object is deactivated.
                if (routine.owner.destroyed)
                {
                    routines.Remove(routine);
                }
                else if (routine.frame < frame && routine.until <= time + 1e-6 && !Advance(routine))
                {
                    routines.Remove(routine);
                }
            }
            foreach (KeyValuePair<GameObject, double> entry in doomed.Where(d => d.Value <= time + 1e-6).ToList())
            {
                doomed.Remove(entry);
                DestroyNow(entry.Key);
            }
            Input.EndFrame();
        }

        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine routine = new Routine { owner = owner, steps = steps };
            if (Advance(routine))
            {
                routines.Add(routine);
            }
            return new Coroutine();
        }

        public static void StopAllCoroutines(MonoBehaviour owner)
        {
            routines.RemoveAll(r => r.owner == owner);
        }

        /// <summary>
        /// Runs a coroutine to its next yield: null or a finished WWW waits a frame,
        /// WaitForSeconds waits scaled seconds.
        /// </summary>
        private static bool Advance(Routine routine)
        {
            try
            {
                if (!routine.steps.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                LogException(e);
                return false;
            }
            // A yielded Coroutine waits a single frame here, while Unity waits for that coroutine
            // to finish.
            WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
            routine.frame = frame;
            routine.until = time + (wait == null ? 0 : wait.seconds);
            return true;
        }

        public static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            calls.Add(new Call { owner = owner, method = method, frame = frame, due = time + delay });
        }

        public static void CancelInvoke(MonoBehaviour owner, string method)
        {
            calls.RemoveAll(c => c.owner == owner && c.method == method);
        }

        public static void Destroy(GameObject go, float delay)
        {
            doomed.Add(new KeyValuePair<GameObject, double>(go, time + delay));
        }

        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                DestroyNow(child.gameObject);
            }
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().Where(b => b.live))
            {
                behaviour.live = false;
                Send(behaviour, "OnDisable");
            }
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().Where(b => b.awoken))
            {
                Send(behaviour, "OnDestroy");
            }
            foreach (Component component in go.components)
            {
                component.destroyed = true;
            }
            go.destroyed = true;
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            roots.Remove(go);
        }

        public static GameObject Clone(GameObject original, Vector3 position)
        {
            bool wasBuilding = building;
            building = true;
            GameObject copy = CopyTree(original, null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            building = wasBuilding;
            Refresh(copy);
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.position = original.transform.position;
            copy.transform.angle = original.transform.angle;
            foreach (Component component in original.components.Skip(1))
            {
                Component part = component.Copy();
                part.gameObject = copy;
                copy.components.Add(part);
            }
            if (parent != null)
            {
                copy.transform.SetParent(parent);
            }
            foreach (Transform child in original.transform.children)
            {
                CopyTree(child.gameObject, copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// A body that is not kinematic, with its box enabled, falls until its box rests on the top
        /// of the highest enabled box below it that overlaps it across; on a new contact both
        /// objects get OnCollisionEnter2D.
        /// </summary>
        private static void MoveBodies()
        {
            // Only a vertical fall is simulated: constraints are ignored and nothing moves
            // sideways, rotates or is pushed apart, unlike Unity's 2D physics, so a body frozen in
            // position still falls here.
            float dt = Time.deltaTime;
            if (dt == 0)
            {
                return;
            }
            List<BoxCollider2D> boxes = AllObjects().Where(go => go.activeInHierarchy)
                .Select(go => go.GetComponent<BoxCollider2D>()).Where(box => box != null && box.enabled).ToList();
            foreach (BoxCollider2D box in boxes)
            {
                Rigidbody2D body = box.GetComponent<Rigidbody2D>();
                if (body == null || body.isKinematic || box.destroyed)
                {
                    continue;
                }
                Vector3 at = box.transform.position;
                float half = box.size.y / 2;
                float bottom = at.y - half;
                body.speed += Gravity * dt;
                float next = bottom - body.speed * dt;

                BoxCollider2D support = null;
                float supportTop = 0;
                foreach (BoxCollider2D other in boxes)
                {
                    float top = other.transform.position.y + other.size.y / 2;
                    bool across = Math.Abs(other.transform.position.x - at.x) < (other.size.x + box.size.x) / 2;
                    if (other != box && across && top <= bottom + 1e-4f && top >= next && (support == null || top > supportTop))
                    {
                        support = other;
                        supportTop = top;
                    }
                }
                if (support == null)
                {
                    box.transform.position = new Vector3(at.x, next + half, at.z);
                    body.contact = null;
                    continue;
                }
                box.transform.position = new Vector3(at.x, supportTop + half, at.z);
                body.speed = 0;
                if (body.contact != support)
                {
                    body.contact = support;
                    Collide(box.gameObject, support.gameObject);
                    Collide(support.gameObject, box.gameObject);
                }
            }
        }

        private static void Collide(GameObject go, GameObject other)
        {
            // Only enabled behaviours hear of the contact here; Unity also sends collision
            // messages to disabled behaviours.
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().Where(b => b.live).ToList())
            {
                Send(behaviour, "OnCollisionEnter2D", new Collision2D { gameObject = other });
            }
        }
    }
}
