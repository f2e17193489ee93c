/*
 * Shows one active quest in localized labels: its title, its description, its reward or
 * requirement text, and a hide/show button. SetCurrentQuest stores the quest and rebuilds every
 * label. Refresh replays it with the stored quest. OnCacheQuete hands the stored quest to the
 * QuestData manager.
 */
using UnityEngine;

public class QuestPanelManager : MonoBehaviour {

    public UILabel titleQuest;
    public UILabel descriptionQuest;
    public UILabel recompenseQuest;
    public UILabel imageQuest;
    public UIButton cacheQuest;

    public QuestData manager;

    /// <summary>
    /// The quest currently displayed; null means an empty panel.
    /// </summary>
    public GalvinorQuest.ActiveQuest questItem = null;

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void SetCurrentQuest(GalvinorQuest.ActiveQuest questItem)
    {
        this.questItem = questItem;
        // A null quest clears the text and hides the button. imageQuest is not changed by this
        // method.
        if (this.questItem == null)
        {
            titleQuest.content.text = "";
            descriptionQuest.content.text = ""; 
            recompenseQuest.content.text = "";
            cacheQuest.gameObject.SetActive(false);
            return;
        }

        // Names and descriptions are arrays indexed by LanguageManager.currentID.
        titleQuest.content.text = questItem.quete.name[LanguageManager.currentID].ToUpper();
        descriptionQuest.content.text = questItem.quete.description[LanguageManager.currentID];
        string reward;
        if(questItem.etat == GalvinorQuest.QuestState.Done)
            reward = LanguageManager.CurrentLanguage.GetEntry("Quest_Reward") + " ";
        else
            reward = LanguageManager.CurrentLanguage.GetEntry("Quest_RewardAvailable") + " ";
        // Each reward part is added only when it is positive. The prestige part ends with ", ", so
        // with 10 prestige and 0 ecus the text ends in "10, ".
        if (questItem.quete.rewardedPrestige > 0)
           reward += LanguageManager.CurrentLanguage.GetEntry("Quest_PrestigeReward") + " " + questItem.quete.rewardedPrestige + ", ";
        if (questItem.quete.rewardedEcus > 0)
           reward += LanguageManager.CurrentLanguage.GetEntry("Quest_EcusReward") + " " + questItem.quete.rewardedEcus;

        recompenseQuest.content.text = reward;

        // A Pending quest has its reward text replaced entirely by the prestige and group-size
        // requirements.
        if (questItem.etat == GalvinorQuest.QuestState.Pending)
            recompenseQuest.content.text = LanguageManager.CurrentLanguage.GetEntry("Quest_PrestigeNeeded") + " " + questItem.quete.requiredPrestige + ", " + LanguageManager.CurrentLanguage.GetEntry("Quest_GroupSizeNeeded") + " " + questItem.quete.requiredGroupSize;

        // The hide/show button is offered only for quests that are not Done.
        if (questItem.etat == GalvinorQuest.QuestState.Done)
            cacheQuest.gameObject.SetActive(false);
        else
            cacheQuest.gameObject.SetActive(true);

        // The label names the action: Hide while the quest is shown, Show otherwise.
        if (questItem.show)
            cacheQuest.content.text = LanguageManager.CurrentLanguage.GetEntry("Quest_Hide");
        else
           cacheQuest.content.text = LanguageManager.CurrentLanguage.GetEntry("Quest_Show");
    }

    public void Refresh()
    {
        SetCurrentQuest(questItem);
    }

    public void OnCacheQuete()
    {
        // Does not update the labels itself; Refresh does that with the stored quest.
        manager.SwitchQuestState(questItem);
    }

}
