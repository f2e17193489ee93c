/// <summary>
/// Four fixed positions, from IdUtilisateur at zero up to Date at three.
/// </summary>
public enum RealiseEvenementTable
{
    IdUtilisateur = 0,
    IdEvenement = 1,
    IdUtilisateurSource = 2,
    Date = 3
};
