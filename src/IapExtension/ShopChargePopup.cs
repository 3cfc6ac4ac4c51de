/*
 * Shows the product rows from ShopChargeManager as cells of a UITableEx. The cells are refreshed
 * when the popup finishes showing and whenever the manager reports a theme change, and they are
 * cleared once the popup is hidden.
 */
using UnityEngine;
using System.Collections.Generic;

namespace IapExtension
{
    public class ShopChargePopup : PopupBase
    {
        public UITableEx chargeButtonTable;

        void Start()
        {
            Singleton<ShopChargeManager>.Instance.OnThemeChangedEvent += HandleOnThemeChangedEvent;
        }

        void OnDestroy()
        {
            if (Singleton<ShopChargeManager>.Instance != null)
            {
                Singleton<ShopChargeManager>.Instance.OnThemeChangedEvent -= HandleOnThemeChangedEvent;
            }
        }

        public void Configure(List<ShopChargeData> shopChargeDatas)
        {
            // A null or empty list leaves the table unconfigured.
            if (shopChargeDatas == null || shopChargeDatas.Count == 0) { return; }

            List<object> objects = new List<object>();
            foreach (ShopChargeData data in shopChargeDatas)
            {
                objects.Add(data);
            }
            chargeButtonTable.Configure(objects);
        }

        public void UpdateUI() 
        {
            chargeButtonTable.UpdateTable();
        }

        protected override void OnPopupFinishedShowing()
        {
            UpdateUI();
        }

        protected override void OnPopupFinishedHiding()
        {
            // Cells are dropped on hide, and UpdateUI refreshes the table on the next show.
            chargeButtonTable.ClearCells();
        }

        private void HandleOnThemeChangedEvent(string themeName)
        {
            UpdateUI();
        }
    }
}
