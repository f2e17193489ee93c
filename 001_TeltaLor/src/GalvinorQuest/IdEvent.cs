namespace GalvinorQuest
{
/// <summary>
/// Les IdEvents Speciaux
/// </summary>
public enum IdEvent
{
    /// <summary>
    /// Création du groupe
    /// </summary>
    GroupCreation = 1000,
    
    /// <summary>
    /// Ajout d'un membre au groupe
    /// </summary>
    GroupAdd = 1001,

    /// <summary>
    /// Suppression d'un membre du groupe
    /// </summary>
    GroupDelete = 1002,

    /// <summary>
    /// Quand le chef de groupe change
    /// </summary>
    GroupNewChief = 1003,

    /// <summary>
    /// Quand un membre quitte le groupe
    /// </summary>
    GroupQuit = 1004,
};
}
