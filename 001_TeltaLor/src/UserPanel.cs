/*
 * Shows the current player's profile from userData.player: name, class, prestige, ecus, group
 * name, description and a 3D model in display. Enabling the panel shows the model and fills every
 * label through Refresh, and disabling hides the model. Description editing swaps descriptionNode
 * for descriptionEdition and back, and only validation writes the text to userData.
 */
using UnityEngine;

public class UserPanel : MonoBehaviour {
	
	public QuestData 		logData;
	public GroupData		groupData;
	public UserData			userData;
	public MessagerieData	mData;
	
	public GUI_Panel	mPanel_GUI;
	
	public UILabel			titre;
	public UILabel			classe;
	public UILabel			prestige;
	public ScrollLabel		description;
	public UILabel			ecus;
	public ScrollLabel		groupName;
	
	public UIEmptyNode		descriptionNode;
	public UIEmptyNode		descriptionEdition;
	public UITextField		descriptionTF;
	
	public User3DDisplay	display;
	
	void Start() {
	
	}
	
	void Update() {
	}
	
	void OnEnable() {
		display.gameObject.SetActive(true);
		display.SetVisual(userData.player);
		Refresh();
	}
	
	void OnDisable() {
		display.gameObject.SetActive(false);
	}
	
	public void Refresh() {
		titre.content.text = LanguageManager.CurrentLanguage.GetEntry("General_Name") + " : " + userData.player.LoginDisplay;
		description.content.text = userData.player.Description;
		// The class name is localized by using the enum name of the player's Type as the language
		// entry key.
		classe.content.text = LanguageManager.CurrentLanguage.GetEntry("General_Classe") + " : " + LanguageManager.CurrentLanguage.GetEntry(userData.player.Type.ToString());
		prestige.content.text = " " + userData.player.Prestige;
		ecus.content.text = " " + userData.player.Ecus;
		groupName.content.text = userData.player.GroupeName;
		display.SetVisual(userData.player);
	}
	
	public void OnEditDescription() {
		descriptionNode.gameObject.SetActive(false);
		descriptionEdition.gameObject.SetActive(true);
		// Seeds the text field with the description shown, so editing starts from the current
		// text.
		descriptionTF.text = description.content.text;
	}
		
	public void OnValideDescription() {
		descriptionEdition.gameObject.SetActive(false);
		descriptionNode.gameObject.SetActive(true);
		description.content.text = descriptionTF.content.text;
		userData.UpdateDescription(description.content.text);
	}
	
	/// <summary>
	/// Leaves the label and userData untouched, so the next edit reseeds the field from the shown
	/// description.
	/// </summary>
	public void OnCancelDescription() {
		descriptionNode.gameObject.SetActive(true);
		descriptionEdition.gameObject.SetActive(false);
	}
	
	public void OnChangeClasse() {
		
	}
	
	public void OnCourrier() {
		GUIManager.Instance.DisplayPanel(mPanel_GUI, true);
	}
}
