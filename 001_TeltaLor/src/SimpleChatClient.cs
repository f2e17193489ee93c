/*
 * Shows a player's chat line as a floating label over that player for four seconds, and sends the
 * local player's lines to the server. Start takes the name from a proxy first, then from an owner,
 * and only the owner registers itself as the manager's sender.
 */
using UnityEngine;
using uLink;
using uZone;

public class SimpleChatClient : uLink.MonoBehaviour
{
	const ulong displayTime = 4 * 1000;

	public SimpleChatManager manager;
	public string pseudo;
	public Transform source;
	
	private ulong timeWhenCreated;

	public GUIText gui;

	void Start()
	{
		gui.enabled = false;

		manager = FindObjectOfType(typeof(SimpleChatManager)) as SimpleChatManager;
		PlayerOwner thisP = GetComponent<PlayerOwner>();
		PlayerProxy proxy = GetComponent<PlayerProxy>();
		if(proxy != null)
		{
			pseudo = proxy.info.Name;
		}
		else if(thisP != null)
		{
			pseudo = thisP.info.Name;
			manager.player = this;
		}
		else
		{
			pseudo = string.Empty;
		}
	}

	public void OnGUI()
	{
		if(gui.enabled)
		{
			if (uLink.Network.timeInMillis - timeWhenCreated > displayTime)
			{
				gui.enabled = false;
			}
			else {
				Vector3 pos = Camera.main.WorldToViewportPoint(source.position);
				this.gui.transform.position = pos;
			}
		}
	}
	
	[RPC]
	public void ChatMsgReceived(string txt)
	{
		// The log line joins pseudo and text with '>', so pseudo A and text hi give A>hi, while
		// the label shows only the text.
		manager.AddchatLine(pseudo + ">" + txt);
		gui.enabled = true;
		timeWhenCreated = uLink.Network.timeInMillis;
		gui.text = txt;
	}
	
	public void SendLine(string txt)
	{
		networkView.RPC("ChatMsgSent",uLink.RPCMode.Server,txt);
	}
}
