/*
 * Runs the chat window: it keeps the recent lines, reads typing from the keyboard and hands
 * finished lines to the local SimpleChatClient. Nothing is drawn or read while player is null.
 * Enter toggles typing mode, which is held in the static isEnabled, and leaving that mode sends
 * the buffered input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using uZone;
using uLink;

public class SimpleChatManager : uLink.MonoBehaviour
{
	public SimpleChatClient player;
	
	public Rect r_chatbox;
	public GUIStyle room_msg_color;
	public string cursor = "_";
	public int maxMsg = 50;
	public Vector2 scroll_pos = new Vector2(0f,1f);

    public static bool isEnabled = false;

	private Queue<MessageLine> roomMsg = new Queue<MessageLine>(50);
	private string input = string.Empty;
	private bool showCursor = true;

	void Awake()
	{
		InvokeRepeating("BlinkCursor",0.5f,0.5f);
	}
	
	void BlinkCursor()
	{
		showCursor = !showCursor;
	}
	
	void Start()
	{
		
	}
	
	void ResetChat()
	{
		roomMsg.Clear();
	}

	void Update()
	{
        if (player != null)
        {
            foreach (char c in Input.inputString)
            {
                if (c == '\b') // has backspace/delete been pressed?
                {
                    if (isEnabled && input.Length != 0)
                    {
                        input = input.Substring(0, input.Length - 1);
                    }
                }
                else if ((c == '\n') || (c == '\r')) // enter/return
                {
                    if (isEnabled)
                    {
                        player.SendLine(input);
                        input = string.Empty;
                        scroll_pos.y = 1f;
                    } 
                    // The toggle runs after the send, so the first Enter only opens typing and the
                    // second sends the line and closes it.
                    isEnabled = !isEnabled;
                }
                else if (isEnabled)
                    input += c;
            }
        }
	}

    void OnGUI()
    {
        if (player != null)
        {
            r_chatbox = GUILayout.Window(5, r_chatbox, ChatWindow, "Fenetre de chat");
        }
    }

	void ChatWindow(int winId)
	{
		GUILayout.BeginVertical();			
		scroll_pos = GUILayout.BeginScrollView(scroll_pos);
		foreach(MessageLine line in roomMsg)
		{
			GUILayout.Label(line.txt);		
		}
		GUILayout.EndScrollView();

        GUILayout.BeginHorizontal();
		GUI.enabled = isEnabled;
		// The returned text is ignored, so this field only displays input; Update is the only
		// place that edits it.
		GUILayout.TextField(input + (showCursor ? cursor : string.Empty));
		// Restored here so the window's later controls stay active.
		GUI.enabled = true;
        GUILayout.EndHorizontal();
		GUILayout.EndVertical();

		GUI.DragWindow();
	}

	[RPC]
	public void ChatMsgReceived(string txt, string src)
	{	
		// src is not used, and the line is stored as a room message.
		AddchatLine(txt);
	}
	
	public void Log(string txt)
	{
		AddchatLine(txt);
	}
	
	public void AddchatLine(string txt)
	{
		// The count is checked before enqueuing, so the queue settles at maxMsg + 1 lines, which
		// is 51 with the default of 50.
		if(roomMsg.Count > maxMsg)
		{
			roomMsg.Dequeue();
		}
		roomMsg.Enqueue(new MessageLine(txt, CanalID.Room));
	}

	public class MessageLine
	{
		public int timeStamp;
		public string txt;
		public CanalID canal;
	
		public MessageLine(string msg, CanalID type)
		{
			txt = msg;
			canal = type;
		}
	}

}
