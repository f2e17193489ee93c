/*
 * Shows the player's own group, or a prompt when there is none, and drives three modes of the same
 * panel: viewing, description editing and group creation. The nodes noGroup, userGroup and
 * createGroupe are toggled so that only one of them is visible at a time. Edits and actions are
 * forwarded to GroupData. Creation results come back through CreateResponse, which clears the
 * isCreating flag that makes Refresh return early while a request is pending.
 */
using UnityEngine;

public class GroupPanel : MonoBehaviour
{
    public QuestData logData;
    public GroupData data;
    public UserData uData;
    public MessagerieData mData;
    public MessageriePanel mPanel;
    public GUI_Panel mPanel_gui; 

    public UILabel titre;
    public UILabel prestige;

    public ScrollLabel description;
    public UILabel[] membres;

    public UIEmptyNode noGroup;
    public UIEmptyNode userGroup;
    public UIEmptyNode createGroupe;



    public UIButton editDesc;
    public UIEmptyNode descriptionEdition;
    public UITextField descriptionTF;

    public UIEmptyNode chefOptions;

    public UITextField createNameTF;
    public UITextField createDescriptionTF;
    public UIButton createBtn;
    public UIButton cancelBtn;
    public UILabel logLBL;

    /// <summary>
    /// Set from sending a creation request until CreateResponse runs; while it is set, Refresh
    /// leaves the panel untouched so the creation form is not replaced mid-request.
    /// </summary>
    private bool isCreating = false;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Refresh()
    {
        if(isCreating)
            return;
        
        // With no group, only the no-group prompt is shown.
        if(data.group == null)
        {
            userGroup.gameObject.SetActive(false);
            noGroup.gameObject.SetActive(true);
            createGroupe.gameObject.SetActive(false);
        }
        else
        {
            titre.content.text = "\"" + data.group.name + "\"";
            description.content.text = data.group.description;
            prestige.content.text = data.group.prestige.ToString();
            // The leader-only options follow the player's IsChef flag on every refresh.
            if(uData.player.IsChef)
            {
                chefOptions.gameObject.SetActive(true);
            }
            else
            {
                chefOptions.gameObject.SetActive(false);
            }
            userGroup.gameObject.SetActive(true);
            noGroup.gameObject.SetActive(false);
            createGroupe.gameObject.SetActive(false);
        }
    }

    public void OnEditDescription()
    {
        // Swaps the read-only description for a text field prefilled with the current text.
        editDesc.gameObject.SetActive(false);
        descriptionEdition.gameObject.SetActive(true);
        descriptionTF.text = description.content.text;
        description.gameObject.SetActive(false);
    }

    public void OnValideDescription()
    {
        editDesc.gameObject.SetActive(true);
        descriptionEdition.gameObject.SetActive(false);
        // The label is updated before UpdateDescription is called, and the text sent is read back
        // from the label.
        description.content.text = descriptionTF.text;
        description.gameObject.SetActive(true);

        data.UpdateDescription(description.content.text);
    }

    /// <summary>
    /// Restores the read-only view without touching the label, so whatever was typed in the field
    /// is dropped.
    /// </summary>
    public void OnCancelDescription()
    {
        editDesc.gameObject.SetActive(true);
        description.gameObject.SetActive(true);
        descriptionEdition.gameObject.SetActive(false);
    }

    public void OnSendMsgToGroup()
    {
        GUIManager.Instance.DisplayPanel(mPanel_gui, true);
        string dest = string.Empty;
        bool sep = false;
        // Joins the non-empty entries of the first four member slots with ';'. Example: slots A,
        // empty, B, C give "A;B;C", and the sep flag keeps a separator off the front. Four slots
        // are read, so listMembres must hold at least four entries.
        for (int i = 0; i < 4; ++i)
        {
            if(data.group.listMembres[i] != string.Empty)
            {
                if (sep)
                {
                    dest += ";";
                }

                dest += data.group.listMembres[i];
                sep = true;
            }
        }

        mPanel.OnRespondToMessage(dest, string.Empty);
    }

    public void OnQuitGroup()
    {
        data.QuitGroup();
    }

    public void OnExcludeGroup(string login)
    {
        data.ExcludeMember(login);
    }

    public void InviteGroup()
    {

    }

    public void OnJoinGroup()
    {

    }

    public void OnCreateChoice()
    {
        userGroup.gameObject.SetActive(false);
        noGroup.gameObject.SetActive(false);
        createGroupe.gameObject.SetActive(true);
        createBtn.gameObject.SetActive(true);
        cancelBtn.gameObject.SetActive(true);
    }

    public void OnCreateGroup()
    {
        // Create and cancel are hidden so a second request can't be sent; CreateResponse shows
        // them again only on failure.
        createBtn.gameObject.SetActive(false);
        cancelBtn.gameObject.SetActive(false);
        isCreating = true;
        data.CreateGroup(createNameTF.content.text, createDescriptionTF.content.text);
    }

    public void OnCancelCreation()
    {
        createGroupe.gameObject.SetActive(false);
        Refresh();
    }

    /// <summary>
    /// Any result other than GroupCreated shows the error name and its parameter and restores the
    /// create and cancel buttons so the user can retry. On success the form is hidden, but Refresh
    /// is not called here, so the group view appears only when something else calls Refresh.
    /// </summary>
    public void CreateResponse( GroupError error, string param)
    {
        isCreating = false;
        switch (error)
        {
            case GroupError.GroupCreated:
                createGroupe.gameObject.SetActive(false);
                logLBL.gameObject.SetActive(true);
                logLBL.content.text =LanguageManager.CurrentLanguage.GetEntry("Log_GroupCreation");
                break;
            default:
                logLBL.gameObject.SetActive(true);
                logLBL.content.text = LanguageManager.CurrentLanguage.GetEntry("Log_Error") + " " + error.ToString() + " : " + param;
                createBtn.gameObject.SetActive(true);
                cancelBtn.gameObject.SetActive(true);
                break;
        }
    }
}
