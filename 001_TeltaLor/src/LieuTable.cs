/// <summary>
/// Nine fixed positions, from Id at zero up to MonumentEn at eight.
/// </summary>
public enum LieuTable
{
    Id = 0,
    NomFr = 1,
    MonumentFr = 2,
    IsPublic = 3,
    JoueursMax = 4,
    MDL = 5,
    Evenement = 6,
    NomEn = 7,
    MonumentEn = 8
};
