/*
 * Exit popup whose yes button calls ShopChargeManager.Instance.TrueExitGame and whose no button
 * only hides the popup.
 */
namespace IapExtension
{
	public class ExitPopup : PopupBase
	{
		public UIButton LabelNo;
		public UIButton LabelYes;

		public void OnYesButtonClick()
		{
			ShopChargeManager.Instance.TrueExitGame();
		}

		public void OnNoButtonClick()
		{
			Hide();
		}
	}
}
