/// <summary>
/// Fixed positions from zero to two: IdUtilisateur, IdGroupe, then IdMessage.
/// </summary>
public enum GroupInvitationRequestTable
{
    IdUtilisateur = 0,
    IdGroupe = 1,
    IdMessage = 2
};
