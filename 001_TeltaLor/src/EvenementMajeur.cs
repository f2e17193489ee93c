/// <summary>
/// Fixes Id at zero and Id_declencheur at one as numeric positions.
/// </summary>
public enum EvenementMajeur
{
    Id = 0,
    Id_declencheur = 1,
};
