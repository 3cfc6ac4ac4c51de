/*
 * Base class for scaled popups. Enabling the object plays a grow tween, and Hide plays a shrink
 * tween and then deactivates the object. Each finished tween is reported to subscribers of the
 * matching event. The events are backed by private delegate fields and are raised through the two
 * virtual OnPopupFinished methods, which subclasses may override.
 */
using System;
using UnityEngine;

namespace IapExtension
{
    public abstract class PopupBase : MonoBehaviour
    {
        public delegate void OnPopupFinishedShowingCallback(object sender);

        public delegate void OnPopupFinishedHidingCallback(object sender);

        private OnPopupFinishedShowingCallback _onPopupFinishedShowingCallback;

        private OnPopupFinishedHidingCallback _onPopupFinishedHidingCallback;

        protected PopupBase()
        {
        }

        public event OnPopupFinishedShowingCallback OnPopupFinishedShowingEvent
        {
            add
            {
                _onPopupFinishedShowingCallback += value;
            }
            remove
            {
                _onPopupFinishedShowingCallback -= value;
            }
        }

        public event OnPopupFinishedHidingCallback OnPopupFinishedHidingEvent
        {
            add
            {
                _onPopupFinishedHidingCallback += value;
            }
            remove
            {
                _onPopupFinishedHidingCallback -= value;
            }
        }

        public void ShowPopup()
        {
            Show();
        }

        /// <summary>
        /// Show current popup.
        /// </summary>
        public virtual void Show()
        {
            // The popup starts at 0.1 on x and y and grows to 0.9 over 0.3 seconds, so a fully
            // shown popup sits at 90% scale.
            transform.localScale = new Vector3(0.1F, 0.1F, 1F);

            var ts = TweenScale.Begin(gameObject, 0.3F, new Vector3(0.9F, 0.9F, 0.9F));
            ts.SetOnFinished(()=>OnPopupFinishedShowing());
        }


        public virtual void Hide()
        {
            var ts = TweenScale.Begin(gameObject, 0.3F, Vector3.zero);
            ts.SetOnFinished(()=>
                {
                    // Deactivation comes first and then scale goes back to one. Enabling calls
                    // Show, which sets scale to 0.1, so a later show still starts small.
                    NGUITools.SetActive(gameObject, false);
                    transform.localScale = Vector3.one;
                    OnPopupFinishedHiding();
                });
            
        }

        protected virtual void OnPopupFinishedShowing()
        {
            if (_onPopupFinishedShowingCallback != null)
            {
                // Handler exceptions are logged here instead of propagating out of the tween's
                // finish callback.
                try
                {
                    _onPopupFinishedShowingCallback(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        protected virtual void OnPopupFinishedHiding()
        {
            if (_onPopupFinishedHidingCallback != null)
            {
                try
                {
                    _onPopupFinishedHidingCallback(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Unity calls OnEnable on every activation, so activating a popup is enough to play its
        /// show animation.
        /// </summary>
        public void OnEnable()
        {
            ShowPopup();
        }
    }
}
