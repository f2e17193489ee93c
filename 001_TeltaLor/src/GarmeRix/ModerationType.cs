/*
 * Four moderation reasons in GarmeRix, with HorsCharte as the zero default.
 */
namespace GarmeRix
{
    public enum ModerationType
    {
        HorsCharte,
        HorsSujet,
        Spam,
        Spoiler
    };    
}
