/*
 * Fills one message box with either a quest notice or a yes/no choice event and passes the answer
 * on to QuestData. Each Show method first calls SetQuestConfig or SetChoiceConfig, which set the
 * box style, size, position and buttons and record in choice which kind is shown. OnOk reads that
 * flag to call either SeenEndedQuest or AnswerChoice(true), while OnCancel always answers false.
 */
using System;
using UnityEngine;
using uLobby;
using uZone;

public class EndQuestBoxCallback : MonoBehaviour
{
	//------------------------------------------------------------------------------------------
	// CHAMPS
	//------------------------------------------------------------------------------------------
	public	UILabel			queteTitle;
	public	UILabel			description;
	public	UILabel			gains;
	
	// The quest data
	public QuestData		qData;
	// The associated panel
	public GUI_Panel		panel;	
	// The messagebox
	public UIMessageBox 	box;
	// is the Quest a choice (T) or not (F)
	private	bool			choice;
	//------------------------------------------------------------------------------------------
	// METHODES
	//------------------------------------------------------------------------------------------

	void Start () 
	{
		
	}
	
	void Update () 
	{
	
	}

	public void ShowEndedQuest(GalvinorQuest.ActiveQuest q)
	{
		SetQuestConfig();

		// A Done quest gets the end heading; every other state is announced as a new quest.
		if(q.etat == GalvinorQuest.QuestState.Done)
		{
			queteTitle.content.text = LanguageManager.CurrentLanguage.GetEntry("QuestEvent_End") + " " + q.quete.name[LanguageManager.currentID];
		}
		else
		{
			queteTitle.content.text = LanguageManager.CurrentLanguage.GetEntry("QuestEvent_New") + " " + q.quete.name[LanguageManager.currentID];
		}

		description.content.text = String.Empty;

		gains.content.text = String.Empty;
	}

	public void ShowOtherChoiceEvent(String[] salle, String[] monument)
	{
		SetChoiceConfig();

		// The %salle% and %monument% placeholders in the localized entry are replaced by the room
		// and monument names, both arrays indexed by LanguageManager.currentID.
		queteTitle.content.text = LanguageManager.CurrentLanguage.GetEntry("QuestEvent_ChoiceOther").Replace("%salle%",salle[LanguageManager.currentID]).Replace("%monument%",monument[LanguageManager.currentID]);
		
		description.content.text = String.Empty;
		
		gains.content.text = String.Empty;
	}

	public void ShowOwnChoiceEvent()
	{
		SetChoiceConfig();
		
		queteTitle.content.text = LanguageManager.CurrentLanguage.GetEntry("QuestEvent_ChoiceOwn");
		
		description.content.text = String.Empty;
		
		gains.content.text = String.Empty;
	}

	public void ShowAloneChoiceEvent()
	{
		SetChoiceConfig();
		
		queteTitle.content.text = LanguageManager.CurrentLanguage.GetEntry("QuestEvent_ChoiceAlone");
		
		description.content.text = String.Empty;
		
		gains.content.text = String.Empty;
	}

	public void SetChoiceConfig()
	{
		this.choice = true;
		box.windowStyleName = "notifbackchoice";
		// Choice boxes are taller (621) and start at y 140 to hold Yes/No buttons; quest notices
		// use a 131-high strip at y 0 with only an OK button.
		box.size = new Vector2(1005,621);
		box.transform.position = new Vector3(960,140,0);
		box.type = MessageBoxType.YesNoButton;

		queteTitle.size = new Vector2(800,75);
		queteTitle.transform.position = new Vector2(960,300);
	}

	public void SetQuestConfig()
	{
		this.choice = false;
		box.windowStyleName = "notifback";
		box.size = new Vector2(1200,131);
		box.transform.position = new Vector3(960,0,0);
		box.type = MessageBoxType.OkButton;
		
		queteTitle.size = new Vector2(933,75);
		queteTitle.transform.position = new Vector2(960,0);
	}

	public void OnOk()
	{
		Debug.Log("OnOk");
		GUIManager.Instance.ClosePanel(panel);
		if(!choice)
		{
			// == OK Pour quête terminée
			qData.SeenEndedQuest();
		}
		else
		{
			qData.AnswerChoice(true);
		}
	}

	public void OnCancel()
	{
		Debug.Log("OnCancel");
		GUIManager.Instance.ClosePanel(panel);
		qData.AnswerChoice(false);
	}
}
