/*
 * Fills a read-only view of another player's group from a GroupInfo and lets the user message its
 * leader or ask to join. SetGroupInfo must run before OnSendMessage or OnJoinGroup, because both
 * read the stored group.
 */
using UnityEngine;

public class GroupInfoPanel : MonoBehaviour
{
    public TeltaLor.GroupInfo group;

    public ScrollLabel description;

    public UILabel nom;
    public UILabel prestige;

    public ScrollOtherGroupMembers membres;

    public UIButton rejoindre;

    public GroupData data;
    public UserData uData;

    public MessageriePanel mPanel;
    public GUI_Panel mPanel_GUI; 	

    public void SetGroupInfo(TeltaLor.GroupInfo infos)
    {
        group = infos;
        nom.content.text = group.name.ToUpper();
        description.content.text = group.description;
        prestige.content.text = LanguageManager.CurrentLanguage.GetEntry("Group_Prestige")+" "+ group.prestige;
        // The join button is shown only when the member list reports a free place for the player's
        // type.
        bool emplacement = membres.SearchAvailablePlace(group, uData.player.Type);
        if (emplacement)
        {
            rejoindre.gameObject.SetActive(true);//on le rend visible
        }
        else
        { 
            rejoindre.gameObject.SetActive(false); 
        }
    }

    public void OnSendMessage()
    {
        GUIManager.Instance.DisplayPanel(mPanel_GUI, true);
        // chef is cast to an index into listMembres, so the message goes to the login stored in
        // the leader's slot, with an empty subject.
        mPanel.OnRespondToMessage(group.listMembres[(int)group.chef],string.Empty);
    }

    public void OnJoinGroup()
    {
        data.JoinGroupRequest(group.id);
    }
}
