/// <summary>
/// Two fixed positions that pair IdQuete at zero with IdEvent at one.
/// </summary>
public enum QueteGoalsTable
{
    IdQuete = 0,
    IdEvent = 1,
};
