/*
 * Sets a sibling UILabel's text from the string looked up for Key.
 */
using UnityEngine;

namespace Framework
{
	[RequireComponent(typeof(UILabel))]
	public class I18NString : MonoBehaviour
	{
		public string Key;
		private UILabel target;

		//-------------------------------------
		// Lifecycle Functions
		//-------------------------------------

		private void Start()
		{
			target = GetComponent<UILabel>();
			// This runs once in Start, so later changes to Key are not applied.
			target.text = I18NManager.Instance.GetString(Key);
		}
	}
}
