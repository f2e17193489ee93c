/// <summary>
/// Fixed positions: Id is zero, Texte one, Date two and IdGroupe three.
/// </summary>
public enum LogGroupTable
{
    Id = 0,
    Texte = 1,
    Date = 2,
    IdGroupe = 3
};
