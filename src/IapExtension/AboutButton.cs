/*
 * On Awake, passes a non-null aboutText to ShopChargeManager, and on click calls the manager's
 * About.
 */
using UnityEngine;

namespace IapExtension
{
	public class AboutButton : MonoBehaviour
	{
		public string aboutText;
		
		void ApplyAboutText() 
		{
			// Only null is skipped; an empty string is still passed on.
			if (aboutText != null) 
			{
				Singleton<ShopChargeManager>.Instance.SetAboutText(aboutText);
			}
		}
		
		public void OnAboutClick ()
		{
			Singleton<ShopChargeManager>.Instance.About ();
		}
		
		// Use this for initialization
		void Awake() 
		{
			ApplyAboutText();
		}
	}
}
