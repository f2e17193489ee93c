/*
 * Routes clicks on a set of multi-state sort buttons to UpdateToolbar, carrying each button's list
 * index. UpdateToolbar then sends the callback name stored at that same index in
 * sortButtonsCallbacks to callbacksReceiver. Clicking the active button again advances that
 * button's own state; clicking another button sets it to state 1 and resets the rest to 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class SearchSortBar : MonoBehaviour {
	
	public List<UIMultiStatesButton> sortButtons = new List<UIMultiStatesButton>();
	public List<string> sortButtonsCallbacks = new List<string>();
	
	public int currentActiveButton;
	public GameObject callbacksReceiver;
	
	// Use this for initialization
	void Start () {
		currentActiveButton = 0;
		int i=0;
		foreach (UIMultiStatesButton btn in sortButtons) {
			btn.OnClickMessage = new UIControl.Message();
			btn.OnClickMessage.MessageDestination = gameObject;
			btn.OnClickMessage.functionToCall = "UpdateToolbar";
			btn.OnClickMessage.useParameter = true;
			// The index goes through the message as a string and is parsed back in UpdateToolbar;
			// text that does not parse is ignored.
			btn.OnClickMessage.parameter = i.ToString();
			i++;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void SendRequestToServer() {
        // sortButtonsCallbacks needs an entry at every index a button can send, and a receiver
        // without that method is tolerated.
        callbacksReceiver.SendMessage(sortButtonsCallbacks[currentActiveButton], SendMessageOptions.DontRequireReceiver);
	}

    public void UpdateToolbar(string strBtn_ID)
    {
		int id = 0;
		if(int.TryParse(strBtn_ID, out id)) {
			if(id == currentActiveButton) {
				UIMultiStatesButton btn = sortButtons[id];
				btn.StateUpdate();
			}
			else {
				ChangedForBtnID(id);
			}
			currentActiveButton = id;
			SendRequestToServer();
		}
	}
	
	private void ChangedForBtnID(int id) {
		for(int i=0; i<sortButtons.Count; ++i) {
			UIMultiStatesButton btn = sortButtons[i];
			
			if(i == id) {
				btn.currentStateID = 1;
			}
			else {
				btn.currentStateID = 0;
			}
		}
	}
}
