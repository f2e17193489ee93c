/// <summary>
/// Pairs lobby-sent player info with the entrance name awaiting that player's connection.
/// </summary>
public class PlayerRequestor
{
	public TeltaLor.PlayerInfo info;
	public string entrance;

	public PlayerRequestor(TeltaLor.PlayerInfo info, string entrance)
	{
		this.info = info;
		this.entrance = entrance;
	}
}
