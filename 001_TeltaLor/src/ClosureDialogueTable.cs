/// <summary>
/// Pins IdParent to zero and IdEnfant to one as fixed numeric positions.
/// </summary>
public enum ClosureDialogueTable
{
    IdParent = 0,
    IdEnfant = 1
};
