/*
 * Loads popup prefabs from Resources by component type. It either returns a fresh instance on each
 * call or keeps one cached instance per type. The prefab name is "IAP-" plus the type name, so
 * MessagePopup loads "IapExtension/Prefabs/Popups/IAP-MessagePopup". Cached instances are created
 * inactive and are attached under the first UIRoot when they have no parent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IapExtension
{
    public class PopupManager : Singleton<PopupManager>
    {
        private readonly object _popupsLock = new object();

        /// <summary>
        /// Keyed by popup name, with one GameObject per popup type; only the pooled path reads or
        /// adds entries.
        /// </summary>
        private readonly Dictionary<string, GameObject> _popups = new Dictionary<string, GameObject>();

        public PopupManager()
        {
        }

        /// <summary>
        /// 获取弹出框
        /// 外部调用者需要获得最新的弹出框实例的话，应该传入usePool=false。
        /// </summary>
        public T GetPopup<T>(bool usePool) where T : PopupBase
        {
            var popupName = "IAP-" + typeof (T).Name;
            var prefabPath = Constants.PopupPrefabPathPrefix + popupName;

            if (!usePool)
            {
                // A fresh instance is left active, unparented and uncached, so the caller owns it,
                // and its OnEnable has already started the show tween.
                var popupGameObject = InternalGetPopup(prefabPath);
                if (popupGameObject == null)
                {
                    Debug.LogWarning("Could not load ShopChargePopup prefab: " + prefabPath);
                    return null;
                }

                var popup = popupGameObject.GetComponent<T>();
                if (popup == null)
                {
                    Debug.LogWarning("The popup component is missing core component. PrefabPath = " + prefabPath);
                    // An instance whose prefab lacks the T component is destroyed, so no stray
                    // object is left in the scene.
                    Object.Destroy(popupGameObject);
                    return null;
                }

                return popup;
            }

            lock (_popupsLock)
            {
                GameObject popupGameObject;
                T popup;
                if (_popups.TryGetValue(popupName, out popupGameObject))
                {
                    popup = popupGameObject.GetComponent<T>();
                }
                else
                {
                    popupGameObject = InternalGetPopup(prefabPath);
                    if (popupGameObject == null)
                    {
                        Debug.LogWarning("Could not load ShopChargePopup prefab: " + prefabPath);
                        return null;
                    }

                    // Deactivated right after loading so it stays hidden until the caller
                    // activates it, which replays the show tween.
                    NGUITools.SetActive(popupGameObject, false);
                    popup = popupGameObject.GetComponent<T>();
                    if (popup == null)
                    {
                        Debug.LogWarning("The popup component is missing core component. PrefabPath = " + prefabPath);
                        Object.Destroy(popupGameObject);
                        return null;
                    }
                    _popups.Add(popupName, popupGameObject);
                }

                // This check runs on every pooled call, including cache hits, so a cached popup
                // that has lost its parent is attached again.
                if (popupGameObject.transform.parent == null)
                {
                    var root = UIRoot.list.Count <= 0 ? null : UIRoot.list[0];
                    if (root == null)
                    {
                        Debug.LogWarning("No UIRoot found in the scene. Popup positioning may be incorrect.");
                    }
                    else
                    {
                        // Local position, rotation and scale are saved and restored around the
                        // parent change, because setting transform.parent keeps world values and
                        // would otherwise change the local ones.
                        var localPostion = popupGameObject.transform.localPosition;
                        var localRotation = popupGameObject.transform.localRotation;
                        var localScale = popupGameObject.transform.localScale;

                        popupGameObject.transform.parent = root.gameObject.transform;
                        popupGameObject.transform.localPosition = localPostion;
                        popupGameObject.transform.localRotation = localRotation;
                        popupGameObject.transform.localScale = localScale;
                    }
                }

                return popup;
            }
        }

        private GameObject InternalGetPopup(string prefabPath)
        {
            // The as cast yields null both for a missing asset and for an asset that is not a
            // GameObject.
            var rawGameObject = Resources.Load(prefabPath) as GameObject;
            if (rawGameObject == null)
            {
                return null;
            }

            return Object.Instantiate(rawGameObject) as GameObject;
        }
    }
}
