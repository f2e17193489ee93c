/*
 * Shows the legend door message box in three forms: a yes/no vote for teammates, a notice for the
 * player who asked, or a failure listing the members who refused. vote records whether the open
 * box is a vote, so OnOkLegend sends a yes only for a vote, while OnRefuseLegend always sends a
 * no.
 */
using UnityEngine;

public class JoinLegendCallbacks : MonoBehaviour {

    public GroupData data;
    public UserData uData;
    public UIMessageBox passLegend;
    public GUI_Panel passLegendPanel;
    bool vote;
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void OpenFailLegend(bool j1, bool j2, bool j3, bool j4)
    {
		vote = false;
        passLegend.message = "Le(s) joueur(s) ";

        
        // j1 to j4 match listMembres[0] to [3]; a false flag with a non-empty name adds that name,
        // so with only j2 false just member 1 is listed.
        if (data.group != null)
        {
            if (!j1 && data.group.listMembres[0] != string.Empty)
                passLegend.message += data.group.listMembres[0] + " ";

            if (!j2 && data.group.listMembres[1] != string.Empty)
                passLegend.message += data.group.listMembres[1] + " ";

            if (!j3 && data.group.listMembres[2] != string.Empty)
                passLegend.message += data.group.listMembres[2] + " ";

            if (!j4 && data.group.listMembres[3] != string.Empty)
                passLegend.message += data.group.listMembres[3] + " ";
        }
        
        passLegend.message += " a(ont) refusé de traverser la porte.";
        passLegend.type = MessageBoxType.OkButton;
        passLegendPanel.gameObject.SetActive(true);
    }

    public void OpenVoteLegend(string login)
    {
        // The player who asked gets a notice instead of a vote.
        if (uData.player.LoginDisplay != login)
        {
			vote = true;
            passLegend.message = login + " voudrait traverser une porte de légende, voulez-vous traverser également?";
            passLegend.type = MessageBoxType.YesNoButton;
            // The vote box opens through GUIManager.DisplayPanel, while the other boxes just
            // activate the panel.
            GUIManager.Instance.DisplayPanel(passLegendPanel, false);
        }
        else
        {
			vote = false;
            passLegend.message = "Une demande a été envoyée à vos coéquipiers pour passer la portede légende.";
            passLegend.type = MessageBoxType.OkButton;
            passLegendPanel.gameObject.SetActive(true);
        }
    }

    public void OnOkLegend()
    {
		if (vote)
		{
			data.VotePassage(true);
		}
        passLegendPanel.gameObject.SetActive(false);
    }

    public void OnRefuseLegend()
    {
        data.VotePassage(false);
        passLegendPanel.gameObject.SetActive(false);
    }
}
