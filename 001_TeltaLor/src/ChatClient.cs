/*
 * Keeps a bounded chat history across four channels (World, Room, Group, Info), draws it in a
 * scroll view and sends typed lines. Every incoming line, whether from the lobby RPC, from Log or
 * from StartEx, goes through AddchatLine. AddchatLine measures the line, appends it to allMsg and
 * to its channel's queue, and evicts that channel's oldest line once the queue is full. heightChat
 * is the total height of the lines whose channel is enabled, and it sizes scrollbox. DrawUI walks
 * allMsg with the same channel filter, and ChangeCanal recomputes heightChat whenever the filters
 * change. OpenChat and CloseChat shift and resize the widgets by yMax, so calls to them must
 * alternate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using uLobby;

[ExecuteInEditMode]
public class ChatClient : UIControl
{
	public string cursor = "_"; 										// Character to use for the written line.
	public int maxMsg = 50; 										// Number of message displayed.
	/// <summary>
	/// AddchatLine adds each change of heightChat to y, so the view moves down with new content.
	/// </summary>
	public Vector2 scroll_pos = new Vector2(0.0f, 1.0f);	// Scroll bar position.
	/// <summary>
	/// Inner content rect for the scroll view; only its height is rewritten (to heightChat) by
	/// AddchatLine and ChangeCanal, while x, y and width are kept.
	/// </summary>
	public Rect scrollbox;
	public bool world_msg_enabled = true;	// Is the information about Monde (location) disabled or enabled.
	public bool room_msg_enabled = true;	// Is the information about local (local) disabled or enabled.
	public bool grp_msg_enabled = true;	// Is the information about groupe (group) disabled or enabled.
	public bool info_msg_enabled = true;	// Is the information about general (info) disabled or enabled.
	public float spacing = 5.0f;			// Spacing between messages
	public GUIStyle world_msg_color;					// Color of messages about location (world)
	public GUIStyle room_msg_color;					// Color of messages about sector (room)
	public GUIStyle grp_msg_color;					// Color of messages about group (party)
	public GUIStyle info_msg_color;					// Color of messages about all (info)
	public GUIStyle verticalBar;						// Optional, display item like a scroll bar
	public bool opened = false;						// Does the GUI to write the message is displayed.
	/// <summary>
	/// Channel used for outgoing messages: Room goes to the game server through the player's
	/// network view, and every other channel goes to the lobby.
	/// </summary>
	public CanalID currentCanal = CanalID.Room;

	/// <summary>
	/// height is measured once, when the line is added, with the channel's style at width
	/// rect.width - 15, and is reused for drawing and for every height sum.
	/// </summary>
	public class MessageLine					// Custom Data structure to store all different message types with the proper color
	{
		public int timeStamp;
		public CanalID canal;
		public float height;
		public GUIContent content;

		public MessageLine(GUIContent msg, CanalID type, float size)
		{
			content = msg;
			canal = type;
			height = size;
		}
	};
			
	public PlayerManagerOnClient client;
	/// <summary>
	/// Every stored line in arrival order, across all channels; the queues hold nodes of this list,
	/// so an evicted line can be removed from it without searching.
	/// </summary>
	LinkedList<MessageLine> allMsg = new LinkedList<MessageLine>();
	/// <summary>
	/// Each channel queue holds at most maxMsg nodes, oldest first; the 50 is only the initial
	/// capacity.
	/// </summary>
	Queue<LinkedListNode<MessageLine>> worldMsg = new Queue<LinkedListNode<MessageLine>>(50);
	Queue<LinkedListNode<MessageLine>> roomMsg = new Queue<LinkedListNode<MessageLine>>(50);
	Queue<LinkedListNode<MessageLine>> grpMsg = new Queue<LinkedListNode<MessageLine>>(50);
	Queue<LinkedListNode<MessageLine>> infoMsg = new Queue<LinkedListNode<MessageLine>>(50);

	private float heightChat;

	private string input = string.Empty;											// Written message

	private void Awake()
	{
		// Keeps the chat object alive when a new level loads, so the history and the lobby
		// listener survive scene changes.
		DontDestroyOnLoad(this);
	}

	public override void StartEx () 
	{
		// Registering with the lobby lets it call the [RPC] ChatMsgReceived; OnDestroy removes the
		// registration.
		uLobby.Lobby.AddListener (this);
		hStyle = overrideSkin.skin.GetStyle ("horizontalscrollbar");
		// The first line is a language key, resolved through LanguageManager before display.
		AddchatLine(LanguageManager.CurrentLanguage.GetEntry ("Chat_FirstLine"), CanalID.Info);
	}

	public override void OnEnableEx ()
	{

	}

	public override void OnDisableEx ()
	{

	}

	public override void LoadKeycontentEx () 
	{
	}
	
	private void OnDestroy () 
	{
		uLobby.Lobby.RemoveListener (this);
	}
	
	void ResetChat()
	{
		allMsg.Clear();
		worldMsg.Clear();
		roomMsg.Clear();
		grpMsg.Clear();
	}

	public bool displayed = false;
	public UIBox box;
	public GUIStyle hStyle;
	public UITextField txtField;
	public UIToggle localTg;
	public UIToggle groupeTg;
	public UIToggle mondeTg;
	public UIToggle infoTg;
	public UIButton ouvre;
	public UIButton ferme;
	public UIEmptyNode topBar;
	public UIButton zone;
	public UIButton ok;
	/// <summary>
	/// Vertical distance by which OpenChat raises the chat and grows the box; CloseChat applies the
	/// same amount in reverse.
	/// </summary>
	public float yMax;
	/// <summary>
	/// Makes DrawUI focus the text field only on the first draw after opening; CloseChat clears it
	/// for the next opening.
	/// </summary>
	bool alreadyDisplayed = false;

	public override void UpdateEx ()
	{
		// Enter opens the chat only while it is closed and no panel is listed in GUIManager's
		// currentlyDisplayed.
		if (!displayed && GUIManager.Instance.currentlyDisplayed.Count == 0) 
		{
			if (Input.GetKeyUp (KeyCode.KeypadEnter) || Input.GetKeyUp (KeyCode.Return)) 
			{
				OpenChat ();
			}
		}
	}
	
	public override void OnGUI_Unique()
	{
		Draw ();
	}

	protected override void DrawUI()
	{
		// GUI.FocusControl needs the field's control name, so focus is skipped while controlName
		// is empty.
		if (displayed && !alreadyDisplayed && txtField.controlName != string.Empty) {
			alreadyDisplayed = true;
			GUI.FocusControl(txtField.controlName);
		}
		// The returned position is stored back so user scrolling persists between frames.
		scroll_pos = GUI.BeginScrollView(rect, scroll_pos, scrollbox, hStyle, currentStyle);
		
		float posY = 0;
		
		// Lines of disabled channels take no space, so posY ends at heightChat; labels use the
		// same width as CalcHeight in AddchatLine, so each one gets the height it was measured
		// for.
		foreach(MessageLine line in allMsg)
		{
			if (world_msg_enabled && line.canal == CanalID.World) 
			{
				GUI.Label(new Rect(0, posY, rect.width - 15, line.height), line.content, world_msg_color);
				posY += line.height;
				posY += spacing;
			}
				
			if (room_msg_enabled && line.canal == CanalID.Room) 
			{
				GUI.Label(new Rect(0, posY, rect.width - 15, line.height), line.content, room_msg_color);
				posY += line.height;
				posY += spacing;
			}
					
			if (grp_msg_enabled && line.canal == CanalID.Group) 
			{
				GUI.Label(new Rect(0, posY, rect.width - 15, line.height), line.content, grp_msg_color);
				posY += line.height;
				posY += spacing;
			}

			if (info_msg_enabled && line.canal == CanalID.Info) 
			{
				GUI.Label(new Rect(0, posY, rect.width - 15, line.height), line.content, info_msg_color);
				posY += line.height;
				posY += spacing;
			}
		}
		
		GUI.EndScrollView();


	}
	
	/// <summary>
	/// After a non-empty message is sent the chat stays open with a cleared field; only an empty
	/// message closes it.
	/// </summary>
	public void EnterMessage()
	{
		Debug.Log ("Press enter");
		//Get the message
		input = txtField.text;
		
		//remove new line
		input = System.Text.RegularExpressions.Regex.Replace(input, @"\r\n?|\n", string.Empty);
		
		//Don't send message if message is empty (disable spam)
		if (input == string.Empty) 
		{
			txtField.text = string.Empty;
			CloseChat();
			return;
		}
		
		//Send message
		if (currentCanal == CanalID.Room) {
				client.ownPlayer.networkView.RPC ("LocalChatMsgsent", uLink.NetworkPlayer.server, input, currentCanal);
		} else {
			uLobby.Lobby.RPC("ChatMsgSent", uLobby.Lobby.lobby, input, currentCanal);
		}
		input = string.Empty;
		txtField.text = string.Empty;		
	}

	[RPC] public void ChatMsgReceived(string txt, CanalID canal, LobbyMessageInfo info)
	{
		// Info lines arrive as language keys and are translated; other channels are shown as
		// received.
		if (canal == CanalID.Info) 
		{
			txt = LanguageManager.CurrentLanguage.GetEntry (txt);
		}
		AddchatLine (txt, canal);
	}

	public void Log(string txt)
	{
		AddchatLine(txt, CanalID.Info);
	}


	public void AddchatLine(string txt, CanalID canal)
	{
		GUIContent content = new GUIContent(txt);
		// A channel outside the four keeps height 0.
		float height = 0;
		switch (canal) 
		{
			case (CanalID.Group):
				height = grp_msg_color.CalcHeight(content, rect.width - 15);
				break;
			case (CanalID.Room):
				height = room_msg_color.CalcHeight(content, rect.width - 15);
				break;
			case (CanalID.World):
				height = world_msg_color.CalcHeight(content, rect.width - 15);
				break;
			case (CanalID.Info):
				height = info_msg_color.CalcHeight(content, rect.width - 15);
				break;
			default:
				break;
		}
		// The node is kept so that it can be enqueued on its channel queue below.
		LinkedListNode<MessageLine> last = allMsg.AddLast(new MessageLine(content, canal, height));
		float oldHeightChat = heightChat;
		switch (canal) 
		{
			case (CanalID.World):
				// A full queue drops that channel's oldest line from both structures; its height
				// is subtracted only when the channel is enabled, matching how heightChat counts.
				// With maxMsg 50, the 51st World line evicts the first World line and the queue
				// stays at 50.
				if (worldMsg.Count >= maxMsg) 
				{
					LinkedListNode<MessageLine> first = worldMsg.Dequeue();
					allMsg.Remove(first);
					if (world_msg_enabled) 
					{
						heightChat -= first.Value.height;
						heightChat -= spacing;
					}
				}
				worldMsg.Enqueue(last);
				if (world_msg_enabled) 
				{
					heightChat += last.Value.height;
					heightChat += spacing;
				}
				break;
			case (CanalID.Room):
				if (roomMsg.Count >= maxMsg) 
				{
					LinkedListNode<MessageLine> first = roomMsg.Dequeue();
					allMsg.Remove(first);
					if (room_msg_enabled) 
					{
						heightChat -= first.Value.height;
						heightChat -= spacing;
					}
				}
				roomMsg.Enqueue(last);
				if (room_msg_enabled) 
				{
					heightChat += last.Value.height;
					heightChat += spacing;
				}
				break;
			case (CanalID.Group):
				if (grpMsg.Count >= maxMsg) 
				{
					LinkedListNode<MessageLine> first = grpMsg.Dequeue();
					allMsg.Remove(first);
					if (grp_msg_enabled) 
					{
						heightChat -= first.Value.height;
						heightChat -= spacing;
					}
				}
				grpMsg.Enqueue(last);
				if (grp_msg_enabled) 
				{
					heightChat += last.Value.height;
					heightChat += spacing;
				}
				break;
			case (CanalID.Info):
				if (infoMsg.Count >= maxMsg) 
				{
					LinkedListNode<MessageLine> first = infoMsg.Dequeue();
					allMsg.Remove(first);
					if (info_msg_enabled) 
					{
						heightChat -= first.Value.height;
						heightChat -= spacing;
					}
				}
				infoMsg.Enqueue(last);
				if (info_msg_enabled) 
				{
					heightChat += last.Value.height;
					heightChat += spacing;
				}
				break;
			default:
				return;
		}
		scrollbox = new Rect(scrollbox.x, scrollbox.y, scrollbox.width, heightChat);
		// A rise from 300 to 330 adds 30 to scroll y; evicting a 20-high line while adding another
		// 20-high line leaves it unchanged.
		scroll_pos.y += heightChat - oldHeightChat;
	}

	public void SetPlayerManager(PlayerManagerOnClient playerMan)
	{
		client = playerMan;
	}

	public void Open()
	{
		box.gameObject.SetActive (true);
	}

	public void Close()
	{
		box.gameObject.SetActive (false);
	}

	/// <summary>
	/// Cycles Room → Group → World → Room and tints the zone button for each channel; any channel
	/// other than Room or Group goes back to Room.
	/// </summary>
	public void ChangeZone()
	{
		if (currentCanal == CanalID.Room) 
		{
			currentCanal = CanalID.Group;
			zone.colorMultiply.general = Color.blue;
		}
		else if (currentCanal == CanalID.Group) 
		{
			currentCanal = CanalID.World;
			zone.colorMultiply.general = Color.yellow;
		}
		else
		{
			currentCanal = CanalID.Room;
			zone.colorMultiply.general = Color.gray;
		}
	}

	/// <summary>
	/// The top bar and this control move up by yMax, the box grows by yMax and this control by yMax
	/// - 55; with yMax 200 that is 145. CloseChat is the exact inverse, so two opens in a row would
	/// stack the offsets.
	/// </summary>
	public void OpenChat()
	{
		displayed = true;
		ouvre.gameObject.SetActive (false);
		ferme.gameObject.SetActive (true);
		topBar.transform.position -= new Vector3 (0, yMax, 0);
		box.size.y += yMax;
		size.y += yMax-55;
		transform.position -= new Vector3 (0, yMax, 0);
		ok.enabled = true;
		txtField.enabled = true;
	}

	public void CloseChat()
	{
		displayed = false;
		alreadyDisplayed = false;
		ouvre.gameObject.SetActive (true);
		ferme.gameObject.SetActive (false);
		topBar.transform.position += new Vector3 (0, yMax, 0);
		box.size.y -= yMax;
		size.y -= yMax-55;
		transform.position += new Vector3 (0, yMax, 0);
		ok.enabled = false;
		txtField.enabled = false;
	}

	/// <summary>
	/// Clicking the current channel's toggle turns it on if it is off. If it is already on, it
	/// turns it off and switches to another enabled channel, and when two others are enabled the
	/// later check wins: from Room, Group beats World.
	/// </summary>
	public void ChangeCanal()
	{
		if (currentCanal == CanalID.Room) 
		{
			if (!localTg.state) 
			{
				localTg.state = true;
			}
			else 
			{
				localTg.state = false;
				if (mondeTg.state)
					currentCanal = CanalID.World;
				if (groupeTg.state)
					currentCanal = CanalID.Group;
			}
		}
		else if (currentCanal == CanalID.World) 
		{
			if (!mondeTg.state) 
			{
				mondeTg.state = true;
			}
			else 
			{
				mondeTg.state = false;
				if (localTg.state)
					currentCanal = CanalID.Room;
				if (groupeTg.state)
					currentCanal = CanalID.Group;
			}
		}
		else if (currentCanal == CanalID.Group) 
		{
			if (!groupeTg.state) 
			{
				groupeTg.state = true;
			}
			else 
			{
				groupeTg.state = false;
				if (mondeTg.state)
					currentCanal = CanalID.World;
				if (localTg.state)
					currentCanal = CanalID.Room;
			}
		}

		room_msg_enabled = localTg.state;
		grp_msg_enabled = groupeTg.state;
		world_msg_enabled = mondeTg.state;
		// Info lines are always shown, whatever the toggles say.
		info_msg_enabled = true;

		// Recomputed from scratch because turning a channel on or off changes which stored lines
		// take space; scroll_pos is left as it is.
		float newHeight = 0;
		foreach(MessageLine line in allMsg)
		{
			if (world_msg_enabled && line.canal == CanalID.World)
			{
				newHeight += line.height;
				newHeight += spacing;
			}	
			if (room_msg_enabled && line.canal == CanalID.Room) 
			{
				newHeight += line.height;
				newHeight += spacing;
			}
			if (grp_msg_enabled && line.canal == CanalID.Group) 
			{
				newHeight += line.height;
				newHeight += spacing;
			}
			if (info_msg_enabled && line.canal == CanalID.Info) 
			{
				newHeight += line.height;
				newHeight += spacing;
			}
		}
		heightChat = newHeight;
		scrollbox = new Rect(scrollbox.x, scrollbox.y, scrollbox.width, heightChat);
	}

	public int largeurChat = 500;
}
