/// <summary>
/// Three positions from zero to two: IdMessage, IdVotant, then DateVote.
/// </summary>
public enum PartageVoteTable{
    IdMessage=0,
    IdVotant,
    DateVote
};
