/*
 * Drives a dialogue panel. InitDialogue opens it and stores the conversation id, UpdateQuestion
 * and UpdateReponse show the speaker's and the NPC's lines, and UpdateRadio lists the answer
 * choices. OnMouseUpAsButton votes for the selected choice's node id through a lobby RPC, after
 * which only the skip button stays enabled. OnClicQuitter tells the lobby the conversation is left
 * and restores the user and group menus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ValideDialogueCallbacks : MonoBehaviour
{
    public UIRadioButton questionRadio;
    public GUI_Panel panel;
    public UILabel questionChoisie;
    public UIButton valider;
    public UIButton passer;
    public VideoPanelCallbacks videoPanelCallbacks;
    public UIBox sep;
     List<int> nodeList;
    /// <summary>
    /// Stays -1 until InitDialogue stores the id that each RPC carries.
    /// </summary>
    private int convId = -1;
    private string pnjName;
    public ScrollDialogue scrollDialogue;
    public ScrollRadio scrollRadio;

    private bool isReadyToUpdate = true;
    public void Start()
    {
        if (!scrollRadio.gameObject.activeInHierarchy)
        {
            passer.enabled = false;
            valider.enabled = false;
        }

        
    }

    public bool IsReadyToUpdate
    {
        get {
            return isReadyToUpdate;
        }
        set { isReadyToUpdate = value; }
    }

    public void OnMouseUpAsButton()
    {
        videoPanelCallbacks.PasserAnswer = false;
        // Indexes line up because UpdateRadio adds choices in nodeIds order; nodeList stays unset
        // until UpdateRadio has run.
        int nodeId = nodeList[scrollRadio.SelectedButton];
        uLobby.Lobby.RPC("DialogueVote", uLobby.Lobby.lobby, nodeId, convId);
        valider.enabled = false;
        passer.enabled = true;
    }

  
    public IEnumerator UpdateRadio(string[] questionsArray, int[] nodeIds)
    {
        // The coroutine waits one frame at a time until IsReadyToUpdate is set true.
        while (!isReadyToUpdate)
            yield return 0;
        questionChoisie.gameObject.SetActive(false);
        nodeList = new List<int>(nodeIds);
        scrollRadio.contentList.Clear();
        scrollRadio.ResetScroll();
        questionRadio.contentList.Clear();
        // questionsArray holds two strings per choice, one per language, and currentID picks which
        // one; 6 strings give 3 choices, and with currentID 1, choice 1 reads index 3.
        int size = questionsArray.Length / 2;
        for (int i = 0; i < size; i++)
        {
            scrollRadio.contentList.Add(new GUIContent(questionsArray[i * 2 + LanguageManager.currentID]));
            questionRadio.contentList.Add(new GUIContent(questionsArray[i * 2 + LanguageManager.currentID]));
        }
        scrollRadio.SelectedButton = 0;
        questionRadio.SelectedButton = 0;
        scrollRadio.gameObject.SetActive(true);
        panel.focused = true;
        passer.enabled = false;
        valider.enabled = true;
        scrollDialogue.MinimizeDialogue();
        sep.gameObject.SetActive(true);
    }

    public void UpdateQuestion(string[] question, string speaker)
    {
        scrollRadio.gameObject.SetActive(false);
        sep.gameObject.SetActive(false);
        scrollDialogue.ResetScroll();
        // Questions are tinted blue (38, 132, 177 out of 255), while UpdateReponse resets the tint
        // to white for answers.
        scrollDialogue.colorMultiply.general = new Color(38.0f / 255.0f, 132.0f / 255.0f, 177.0f / 255.0f);
        scrollDialogue.text = speaker.ToUpper() + " : \"" + question[LanguageManager.currentID] + "\"";
        scrollDialogue.MaximizeDialogue();
        panel.focused = true; ;
    }

    public void UpdateReponse(string[] answer, string pnj)
    {
        scrollDialogue.ResetScroll();
        scrollDialogue.colorMultiply.general = Color.white;
        scrollDialogue.text = pnj.ToUpper() + " : \"" + answer[LanguageManager.currentID] + "\"";
        panel.focused = true;

    }


    public void InitDialogue(string characName,int id)
    {
        GUIManager.Instance.HideUserAndGroupMenus();
        GUIManager.Instance.DisplayPanel(panel, true);
        GUIManager.Instance.IsDialogueDisplayed = true;
        panel.focused = true; ;
        pnjName = characName;
        convId = id;
    }

    public void OnClicQuitter()
    {
        // The RPC sends the stored conversation id and an empty string.
        uLobby.Lobby.RPC("QuitDialogue", uLobby.Lobby.lobby, convId, string.Empty);
        GUIManager.Instance.ClosePanel(panel);
        GUIManager.Instance.ShowUserAndGroupMenus();
        GUIManager.Instance.IsDialogueDisplayed = false;
        scrollDialogue.text = string.Empty;
    }

    public void OnClicPasser()
    {
        // The skip flag is read by the video panel; a vote through OnMouseUpAsButton clears it
        // again.
        videoPanelCallbacks.PasserAnswer = true;
        passer.enabled = false;
    }
}
