/// <summary>
/// Documents the sql columns of the Pnj table of the database
/// </summary>
public enum PnjTable
{
    Id = 0,
    Nom = 1,
    IdLieu = 2,
    ShowAtStart = 3,
    IdEvenementHide = 4,
    IdEvenementShow = 5,
};
