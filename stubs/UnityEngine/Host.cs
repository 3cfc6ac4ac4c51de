// Stand-in for the Unity player loop, the host's part that the engine does for a real game: runs
// frames on the stand-in clock (Start, Update, moving rigidbodies, due Invokes), feeds the input,
// registers assets at Resources paths and clears scene, clock and prefs. Not part of Unity's API.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<(float time, MonoBehaviour behaviour, string methodName)> invokes = new List<(float time, MonoBehaviour behaviour, string methodName)>();
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        internal static bool pointerHeld;

        /// <summary>
        /// True once Application.Quit has been called.
        /// </summary>
        public static bool Quit { get; internal set; }

        public static void Run(int frames, float deltaTime)
        {
            for (int i = 0; i < frames; i++)
            {
                Time.deltaTime = deltaTime;
                Time.time += deltaTime;
                foreach (bool startPass in new[] { true, false })
                {
                    foreach (GameObject gameObject in GameObject.all.ToArray())
                    {
                        foreach (Component component in gameObject.components.ToArray())
                        {
                            Tick(component, startPass);
                        }
                    }
                }
                foreach ((float time, MonoBehaviour behaviour, string methodName) invoke in invokes.ToArray())
                {
                    if (invoke.time <= Time.time && invokes.Remove(invoke) && invoke.behaviour != null)
                    {
                        invoke.behaviour.Receive(invoke.methodName, null);
                    }
                }
                keysUp.Clear();
                pointerHeld = false;
            }
        }

        private static void Tick(Component component, bool startPass)
        {
            if (component.destroyed || !component.gameObject.activeInHierarchy)
            {
                return;
            }
            Behaviour behaviour = component as Behaviour;
            Rigidbody body = component as Rigidbody;
            if (behaviour != null && behaviour.enabled && behaviour.started != startPass)
            {
                behaviour.started = true;
                behaviour.Receive(startPass ? "Start" : "Update", null);
            }
            else if (body != null && !startPass)
            {
                body.transform.position += body.velocity * Time.deltaTime;
            }
        }

        /// <summary>
        /// The key counts as released during the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            keysUp.Add(key);
        }

        /// <summary>
        /// The pointer is held at the screen point during the next frame.
        /// </summary>
        public static void HoldPointer(Vector3 screenPoint)
        {
            pointerHeld = true;
            Input.mousePosition = screenPoint;
        }

        public static void Register(string path, Object asset)
        {
            Resources.assets[path] = asset;
        }

        /// <summary>
        /// Destroys every object, the last made first, as unloading the scene does, then resets the
        /// clock, the input, the prefs and the registered assets.
        /// </summary>
        public static void Reset()
        {
            while (GameObject.all.Count > 0)
            {
                GameObject[] objects = GameObject.all.ToArray();
                for (int i = objects.Length - 1; i >= 0; i--)
                {
                    objects[i].DestroyNow();
                }
            }
            invokes.Clear();
            keysUp.Clear();
            pointerHeld = false;
            Input.mousePosition = Vector3.zero;
            Time.time = 0f;
            Time.deltaTime = 0f;
            PlayerPrefs.values.Clear();
            Resources.assets.Clear();
            Quit = false;
        }
    }
}
