/// <summary>
/// IdMessage is pinned at zero, and the members after it count up to DateCreation at three.
/// </summary>
public enum PartageMessageTable{
    IdMessage =0,
    IdAuteur,
    Texte,
    DateCreation
};
