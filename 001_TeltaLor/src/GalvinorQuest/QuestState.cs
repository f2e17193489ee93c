namespace GalvinorQuest
{
/// <summary>
/// L'état de la quete
/// </summary>
public enum QuestState
{
    /// <summary>
    /// En cours
    /// </summary>
    Ongoing,

    /// <summary>
    /// Finie
    /// </summary>
    Done,

    /// <summary>
    /// Pas encore commencée
    /// </summary>
    Pending
};
}
