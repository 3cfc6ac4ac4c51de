using UnityEngine;

namespace IapExtension
{
    [RequireComponent(typeof (UIWidget))]
    public class AutoHideButton : MonoBehaviour
    {

        // Use this for initialization
        void Awake()
        {

        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Sends Hide to every component on the direct parent. No receiver is not an error, and
        /// nothing happens without a parent.
        /// </summary>
        public void OnButtonClick()
        {
            if (transform.parent != null)
            {
                transform.parent.gameObject.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
