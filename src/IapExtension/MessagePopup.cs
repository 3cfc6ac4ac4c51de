/*
 * Popup with one text label: Configure sets its text, and optionally its font size and color. A
 * close click runs the base scale-down hide.
 */
using UnityEngine;

namespace IapExtension
{
	public class MessagePopup : PopupBase
	{
        public UILabel contents;

        public UIButton closeButton;

        public void Configure(string pContents)
        {
            // If no label is assigned, both overloads do nothing.
            if (contents != null)
            {
                contents.text = pContents;
            }
        }

        public void Configure(string pContents, int pFontSize, Color pColor)
        {
            if (contents != null)
            {
                contents.text = pContents;
                contents.color = pColor;
                contents.fontSize = pFontSize;
            }
        }

		public void OnCloseButtonClicked()
		{
			Hide();
		}

		/// <summary>
		/// Declared with new, so this hides PopupBase.Hide instead of overriding it; calls through
		/// either type run the same base tween.
		/// </summary>
		public new void Hide(){
			base.Hide();
		}
	}
}
