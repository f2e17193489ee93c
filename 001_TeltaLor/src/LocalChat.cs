/*
 * Shows chat lines sent by the server in the shared chat panel, and for each line shows a
 * speech-bubble icon that follows a world anchor for a few seconds. Both RPCs restart the
 * countdown and show the icon, and Update moves the icon each frame until the countdown hides it.
 * Start must fetch the chat panel before any RPC arrives, since both RPCs write to it.
 */
using UnityEngine;
using uLink;

public class LocalChat : uLink.MonoBehaviour {
	
	ChatClient chat;
	
	public UIBitmap iconeToDisplay;
	public GameObject dummyBulle;
	public bool displayBulle;
	/// <summary>
	/// Seconds left before the icon hides. Each new message resets it to displayTimer, so a new
	/// line extends the display.
	/// </summary>
	float timer;
	public float displayTimer = 4f;
	
	void Start(){
		chat = GUIManager.Instance.chat;
	}
	
	void Update(){
		if(displayBulle){
			timer -= Time.deltaTime;
			if(timer < 0f){
				displayBulle = false;
				iconeToDisplay.gameObject.SetActive(false);
			}
			else{
				// Viewport coordinates (0 to 1, origin bottom left) are scaled to a 1920 by 1280
				// layout with y flipped; viewport (0.5, 0.25) gives (960, 960).
				Vector3 screenPos = Camera.main.WorldToViewportPoint(dummyBulle.transform.position);
				screenPos.x *= 1920f;
				screenPos.y = 1280f - 1280f * screenPos.y;
				iconeToDisplay.transform.position = screenPos;
			}
		}
	}

	[RPC]
	public void ChatMsgReceivedFromServer(string txt, CanalID canal, uLink.NetworkMessageInfo info){
		// Places the icon right away so it is not drawn at its previous position for one frame.
		Vector3 screenPos = Camera.main.WorldToViewportPoint(dummyBulle.transform.position);
		screenPos.x *= 1920f;
		screenPos.y = 1280f - 1280f * screenPos.y;
		iconeToDisplay.transform.position = screenPos;
		timer = displayTimer;
		displayBulle = true;
		iconeToDisplay.gameObject.SetActive(true);
		if(canal == CanalID.Info)
			txt = LanguageManager.CurrentLanguage.GetEntry(txt);
		chat.AddchatLine(txt, canal); 
	}

	[RPC]
	public void ChatInfoMsgReceivedFromServer(string key, string[] replaceValues, uLink.NetworkMessageInfo info){
		// This RPC does not set the position, so the icon starts where it last was until the next
		// Update moves it.
		timer = displayTimer;
		displayBulle = true;
		iconeToDisplay.gameObject.SetActive(true);
		string line = LanguageManager.CurrentLanguage.GetEntry(key);
		// replaceValues holds pairs of placeholder and value; an odd last entry is ignored, so 5
		// entries give 2 replacements.
		for(int i=0;i<replaceValues.Length/2;i++){
			line = line.Replace(replaceValues[i*2], replaceValues[i*2+1]);
		}
		chat.AddchatLine(line, CanalID.Info);
	}
}
