/// <summary>
/// Five fixed positions, from IdUtilisateur at zero through Show at four.
/// </summary>
public enum RealiseQueteTable
{
    IdUtilisateur = 0,
    IdQuete = 1,
    Etat = 2,
    Active = 3,
    Show = 4
};
