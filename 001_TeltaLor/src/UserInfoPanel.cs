/*
 * Fills the labels with another player's name, localised class, prestige, ecus, description and
 * group. It also shows that player's 3D model through the shared display, which is switched on and
 * off together with this panel. Invite and message actions open the messaging panel addressed to
 * the stored player's display name.
 */
using System;
using UnityEngine;

public class UserInfoPanel : MonoBehaviour
{
	public UILabel description;
	public UILabel nom;
	
	public UILabel prestige;
	
	public UILabel ecus;
	
	public UILabel classe;
	
	public UILabel membre;
	
	
	public UIButton invite;

	public TeltaLor.PlayerInfo player;

	public UserData data;
	public GroupData gData;

    public User3DDisplay display;

    public void OnEnable()
    {
        display.gameObject.SetActive(true);
    }
    public void OnDisable()
    {
        display.gameObject.SetActive(false);
    }
	public void SetPlayerInfo(TeltaLor.PlayerInfo info)
	{
		player =info;
		
		nom.content.text = info.LoginDisplay;
		classe.content.text = LanguageManager.CurrentLanguage.GetEntry(info.Type.ToString());
		// The localised entry carries a %PrestigePlayer% placeholder that is replaced by the
		// number; the ecus line works the same way with %EcuPlayer%.
		prestige.content.text = LanguageManager.CurrentLanguage.GetEntry("UserInfo_Prestige").Replace("%PrestigePlayer%", info.Prestige.ToString());
		ecus.content.text = LanguageManager.CurrentLanguage.GetEntry("UserInfo_Ecus").Replace("%EcuPlayer%", info.Ecus.ToString());
		description.content.text = info.Description;
		
		membre.content.text = info.GroupeName;
		
		// Invite appears only when the local player leads a group whose member slot for this
		// player's class, indexed by the class value, is null or empty, and this player has
		// GroupId -1, meaning no group.
		if(data.player.IsChef && string.IsNullOrEmpty(gData.group.listMembres[(int)info.Type])
		   && info.GroupId==-1){
			invite.gameObject.SetActive(true);
		} else {
			invite.gameObject.SetActive(false);
		}

        display.SetVisual(player);
	}

	public GUI_Panel mPanel_GUI;

	public MessageriePanel msgPanel;

	public void OnInvite() {
		GUIManager.Instance.DisplayPanel(mPanel_GUI, true);
		msgPanel.OnInviteMessage(player.LoginDisplay);
	}
	
	public void OnSendMessage() {
		GUIManager.Instance.DisplayPanel(mPanel_GUI, true);
		msgPanel.OnRespondToMessage(player.LoginDisplay, string.Empty);
	}
}
