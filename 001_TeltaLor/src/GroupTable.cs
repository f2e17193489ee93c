/// <summary>
/// Five fixed positions, from Id at zero up to DerniereExclu at four.
/// </summary>
public enum GroupTable
{
    Id = 0,
    Nom = 1,
    Prestige = 2,
    Description = 3,
    DerniereExclu = 4
};
