/*
 * Product kinds: gems, or a theme whose expiry date the shop button shows.
 */
namespace IapExtension
{
    public enum ProductType
    {
        Gem,
        Theme,
    }
}
