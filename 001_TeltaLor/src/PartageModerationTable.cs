/// <summary>
/// IdMessage is zero and IdVotant is one, then Spoiler through HorsCharte take positions two to
/// five.
/// </summary>
public enum PartageModerationTable{
    IdMessage=0,
    IdVotant,
    Spoiler,
    HorsSujet,
    Spam,
    HorsCharte
};
