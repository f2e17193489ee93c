/// <summary>
/// Pairs IdDialogue at position zero with IdEventPublic at position one.
/// </summary>
public enum RequisTable
{
    IdDialogue = 0,
    IdEventPublic = 1
};
