using System.Collections.Generic;
using System;
using UnityEngine;
using uLobby;
using uZone;

public class ChooseLocationCallbacks : MonoBehaviour {

	//------------------------------------------------------------------------------------------
	// CHAMPS
	//------------------------------------------------------------------------------------------
	public UIRadioButton location;
	public GUI_Panel panel;
	private List<Int32> locationsList;

	//------------------------------------------------------------------------------------------
	// METHODES
	//------------------------------------------------------------------------------------------
	public void OnMouseUpAsButton()
	{
		int idLoc = locationsList[location.SelectedButton];
		Lobby.RPC("LocationChosen", Lobby.lobby, idLoc);
	}

	public void UpdateRadio(string locName, string locMonument, Int32 mdl, String[] groupLocations, Int32[] locationIds)
	{
		// un lieu par choix : le sien, puis un par lieu des membres (locationIds en a un par membre)
		locationsList = new List<Int32>();
		locationsList.Add(locationIds[0]);
		int prevId = -1;
		location.contentList.Add(new GUIContent(LanguageManager.CurrentLanguage.GetEntry("ChooseLoc_Choice1") + locName + ", " + locMonument + ", " + ULinkUtil.MDLIntToString(mdl)));
		String names = String.Empty;
		String prevDesc = String.Empty;
		// J'exploite le fait que le tableau est déjà trié par lieu pour afficher correctement.
		for (int i = 0; i < groupLocations.Length - 5; i=i+6)
		{
			string desc = groupLocations[i+1+LanguageManager.currentID] + ", " + groupLocations[i+3+LanguageManager.currentID] + ", " + ULinkUtil.MDLIntToString(Convert.ToInt32(groupLocations[i + 5]));
			if (desc.Equals(prevDesc))
			{
				names = names + ", " + groupLocations[i]; // j'insère chez les membres présents dans le lieu
			}
			else if (i == 0) // c'est le premier du tableau
			{
				names = groupLocations[i];
				prevDesc = desc; // je prépare la description du prochain lieu
				prevId = locationIds[i / 6 + 1];
			}
			else // c'est un nouveau lieu
			{
				// on peut ajouter un lieu avec les membres
				location.contentList.Add(new GUIContent(LanguageManager.CurrentLanguage.GetEntry("ChooseLoc_Choice2").Replace("%player%", names).Replace("%room%", prevDesc)));
				locationsList.Add(prevId);
				// on prépare
				names = groupLocations[i];
				prevDesc = desc;
				prevId = locationIds[i / 6 + 1];
			}
		}
		// Affichage du dernier lieu des membres
		if (!(names == String.Empty)) // s'il y avait des membres de guilde
		{
			location.contentList.Add (new GUIContent (LanguageManager.CurrentLanguage.GetEntry ("ChooseLoc_Choice2").Replace ("%player%", names).Replace ("%room%", prevDesc)));
			locationsList.Add(prevId);
		}
		// sinon, le default param est toujours là
	}

	public void DisplayChooseLocationPanel()
	{
		GUIManager.Instance.DisplayPanel(panel, true);
	}

	public void ChooseLocationOK()
	{
		GUIManager.Instance.CloseAllPanels();
		GUIManager.Instance.ShowUserAndGroupMenus();
	}
}
