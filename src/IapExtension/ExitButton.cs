/*
 * Forwards an exit click to ShopChargeManager's ExitGame.
 */
using UnityEngine;

namespace IapExtension
{
    public class ExitButton : MonoBehaviour
    {
        public void OnExitClick()
        {
            Singleton<ShopChargeManager>.Instance.ExitGame();
        }
    }
}
