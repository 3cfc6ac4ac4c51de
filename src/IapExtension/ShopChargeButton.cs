/*
 * Configure fills the three labels from a ShopChargeData and keeps it, and a click passes that
 * same data to ShopChargeManager.BuyProduct, so Configure must run before any click.
 */
using System;
using UnityEngine;

namespace IapExtension
{
    /// <summary>
    /// A cell of the shop's table: shows one product and buys it when clicked.
    /// </summary>
    public class ShopChargeButton : MonoBehaviour
    {
        public UILabel nameLabel;
        public UILabel priceLabel;
        public UILabel deadlineLabel;

        private ShopChargeData data;

        public void Configure(ShopChargeData pData)
        {
            data = pData;
            nameLabel.text = data.ProductName;
            priceLabel.text = ShopChargeManager.GetRmbString(data.ProductCost);
            deadlineLabel.text = string.Empty;

            if (data.ProductType == ProductType.Theme)
            {
                TimeSpan remaining = ShopChargeManager.Instance.GetExpireDateForTheme(data.Tag) - DateTime.Now;
                if (remaining.TotalDays > 0)
                {
                    // Days are rounded up: 1.2 days left shows 2, while an expired theme leaves
                    // the label empty.
                    deadlineLabel.text = string.Format(Constants.ThemeDeadlineDesc, (int)Math.Ceiling(remaining.TotalDays));
                }
            }
        }

        public void OnButtonClick()
        {
            ShopChargeManager.Instance.BuyProduct(data);
        }
    }
}
