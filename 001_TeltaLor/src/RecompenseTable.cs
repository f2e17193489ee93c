/// <summary>
/// Pairs IdDialogue at position zero with IdEvent at position one.
/// </summary>
public enum RecompenseTable
{
    IdDialogue = 0,
    IdEvent = 1
};
