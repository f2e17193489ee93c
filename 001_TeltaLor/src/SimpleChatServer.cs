/*
 * Relays a chat message to all other peers after replacing each "salami" with asterisks.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class SimpleChatServer : uLink.MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	[RPC]
	public void ChatMsgSent(string txt, uLink.NetworkMessageInfo info)
	{
		Debug.LogError("MessageReceivedOnServer");
		if (txt.Contains("salami"))
		{
			// Replace is case-sensitive, so only the exact lowercase word is masked.
			txt = txt.Replace("salami", "****");
		}
		base.networkView.RPC<string>("ChatMsgReceived", uLink.RPCMode.Others, txt);
	}
}
