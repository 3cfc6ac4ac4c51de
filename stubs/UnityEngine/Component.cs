// Stand-in for Unity's component classes: Component, Behaviour, MonoBehaviour (messages of any
// visibility, Invoke and CancelInvoke on the stand-in clock), Transform (a parent keeps the world
// position and rotation), Rigidbody, colliders, Camera, AudioSource, and the AudioClip and TextAsset
// assets.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        /// <summary>
        /// Calls the most derived method of that name that takes no argument or takes value.
        /// </summary>
        internal bool Receive(string methodName, object value)
        {
            for (Type type = GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    if (method.Name != methodName || parameters.Length > 1 ||
                        (parameters.Length == 1 && value != null && !parameters[0].ParameterType.IsInstanceOfType(value)))
                    {
                        continue;
                    }
                    try
                    {
                        method.Invoke(this, parameters.Length == 0 ? null : new[] { value });
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                    return true;
                }
            }
            return false;
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awake;
        internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value != isEnabled)
                {
                    isEnabled = value;
                    if (awake && gameObject.activeInHierarchy)
                    {
                        Receive(value ? "OnEnable" : "OnDisable", null);
                    }
                }
            }
        }

        internal void Activate(bool value)
        {
            if (value && !awake)
            {
                awake = true;
                Receive("Awake", null);
            }
            if (isEnabled)
            {
                Receive(value ? "OnEnable" : "OnDisable", null);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add((Time.time + time, this, methodName));
        }

        public void CancelInvoke(string methodName)
        {
            Host.invokes.RemoveAll(invoke => ReferenceEquals(invoke.behaviour, this) && invoke.methodName == methodName);
        }
    }

    public sealed class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // Position and rotation ignore the parent's localScale here, unlike Unity, where a
            // scaled parent also scales its children's world positions.
            get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                // Only world position and rotation are kept across a parent change; Unity's parent
                // setter also adjusts localScale to keep the world scale.
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Attach(value);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        internal void Attach(Transform newParent)
        {
            if (!ReferenceEquals(parentTransform, null))
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
        }
    }

    /// <summary>
    /// Its velocity moves its object each frame; no forces or collisions are simulated.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject gameObject in GameObject.all)
                {
                    // A disabled Camera on an active object tagged MainCamera is still returned
                    // here, unlike Unity, whose Camera.main is the first enabled such camera.
                    if (gameObject.tag == "MainCamera" && gameObject.activeInHierarchy && gameObject.GetComponent<Camera>() != null)
                    {
                        return gameObject.GetComponent<Camera>();
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The plainest mapping: a screen point is the world point of the same coordinates.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Unity projects the point through the camera's transform and projection, with z as
            // the distance in front of the camera; this stub returns it unchanged.
            return position;
        }
    }

    /// <summary>
    /// There is no sound device: a played clip is logged and kept in played.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public readonly List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip)
        {
            played.Add(clip);
            Debug.Log("AudioSource plays " + clip.name);
        }
    }

    public class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }
}
