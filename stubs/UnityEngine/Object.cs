// Stand-in for Unity's UnityEngine.Object: a destroyed object compares equal to null; Destroy,
// Instantiate (a copy with children and the components' public fields, references into the
// original pointing into the copy) and FindObjectOfType(s) over the stand-in scene's active objects.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aGone = ReferenceEquals(a, null) || a.destroyed;
            bool bGone = ReferenceEquals(b, null) || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject is destroyed, and at once, so it compares equal to null right
            // after; Unity waits until the end of the frame and also destroys a component passed
            // to it, which this stub ignores.
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                gameObject.DestroyNow();
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject gameObject in GameObject.all)
            {
                if (gameObject.activeInHierarchy)
                {
                    found.AddRange(gameObject.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be copied: any other Object makes this cast throw, whereas
            // Unity also clones a component by copying its GameObject.
            GameObject source = (GameObject)original;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, null, copies);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                Behaviour behaviour = pair.Value as Behaviour;
                if (behaviour != null)
                {
                    behaviour.enabled = ((Behaviour)pair.Key).enabled;
                }
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (field.IsInitOnly)
                    {
                        continue;
                    }
                    object value = field.GetValue(pair.Key);
                    Object target = value as Object;
                    Object mapped;
                    if (target != null && copies.TryGetValue(target, out mapped))
                    {
                        value = mapped;
                    }
                    field.SetValue(pair.Value, value);
                }
            }
            copy.SetActive(source.activeSelf);
            return copy;
        }

        private static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
            copy.SetActive(false);
            copy.tag = source.tag;
            copy.transform.Attach(parent);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            copies[source] = copy;
            foreach (Component component in source.components)
            {
                if (!(component is Transform))
                {
                    copies[component] = copy.Attach(component.GetType());
                }
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = Copy(child.gameObject, copy.transform, copies);
                childCopy.SetActive(child.gameObject.activeSelf);
            }
            return copy;
        }
    }
}
