/// <summary>
/// Three fixed positions: Id_ev is zero, Id_requis is one and Ou is two.
/// </summary>
public enum EvenementRequisTable
{
    Id_ev = 0,
    Id_requis = 1,
    Ou = 2,
};
