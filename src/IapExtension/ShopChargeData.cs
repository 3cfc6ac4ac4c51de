/*
 * Plain record for one shop product: its pay code, name, cost, type, icon, tag and purchase count.
 */
namespace IapExtension
{
    public class ShopChargeData
    {
        public ShopChargeData()
        {
            // A product counts as repeatable unless IsRepeated is later set to false.
            IsRepeated = true;
        }

        public int Index { get; set; }
        public string PayCode { get; set; }
        public string ProductName { get; set; }
        public float ProductCost { get; set; }
        public bool IsRepeated { get; set; }
        public ProductType ProductType { get; set; }
        public string ProductIcon { get; set; }
        public string Tag { get; set; }
        public int BuyCount { get; set; }
    }
}
