/*
 * Shows the game's best time on a sibling UILabel. It refreshes the text each time the component
 * is enabled and whenever the game manager raises its best-time change event. It subscribes to
 * that event in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;

namespace Framework
{
	[RequireComponent(typeof(UILabel))]
	public class BestTimeLabel : MonoBehaviour
	{
		private UILabel label;

		//-------------------------------------
		// Lifecycle Functions
		//-------------------------------------

		private void Awake()
		{
			label = GetComponent<UILabel>();

			// If no manager exists yet, the event is never subscribed, so the label refreshes only
			// on enable.
			if (GameManager.Instance != null)
			{
				GameManager.Instance.BestTimeChangeEvent += HandleBestTimeChangeEvent;
			}
		}

		private void OnEnable()
		{
			UpdateLabel();
		}

		private void Update()
		{
		}

		private void OnDestroy()
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.BestTimeChangeEvent -= HandleBestTimeChangeEvent;
			}
		}

		// -------------------------------------
		// Public
		// -------------------------------------

		public void UpdateLabel()
		{
			if (GameManager.Instance != null)
			{
				if (label == null)
				{
					Debug.LogError("Missing UILabel component. Oh, I didn't consider that!");
					return;
				}

				// The stored value is divided by 1000 and shown with up to two decimals before the
				// suffix, e.g. 12500 becomes "12.5".
				label.text = string.Format("{0:0.##}秒", GameManager.Instance.GetBestTime() / 1000f);
			}
		}

		// -------------------------------------
		// Private
		// -------------------------------------

		private void HandleBestTimeChangeEvent(int newTime)
		{
			UpdateLabel();
		}
	}
}
