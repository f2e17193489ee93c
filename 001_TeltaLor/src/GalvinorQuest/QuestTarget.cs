namespace GalvinorQuest
{
/// <summary>
/// On est sur une quete de solo ou de groupe?
/// </summary>
public enum QuestTarget
{
    /// <summary>
    /// Quete solo
    /// </summary>
    Solo,
    /// <summary>
    /// Quete groupe
    /// </summary>
    Group
};
}
