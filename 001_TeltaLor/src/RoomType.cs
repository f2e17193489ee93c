/// <summary>
/// Four room kinds; FREE is zero, so it is the default value.
/// </summary>
public enum RoomType
{
    FREE,
    GROUP,
    SOLO,
    LOBBY
}
