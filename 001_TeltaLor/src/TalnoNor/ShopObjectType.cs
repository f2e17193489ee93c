/*
 * Shop categories are numbered from one, so the default zero matches no member.
 */
namespace TalnoNor
{
    public enum ShopObjectType
    {
        Quest = 1,
        Top = 2,
        Pants = 3,
        Shoes = 4,
        Accessoire = 5
    }
}
