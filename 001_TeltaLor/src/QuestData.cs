using UnityEngine;
using System.Collections.Generic;
using GalvinorQuest;
using uLobby;
public class QuestData : MonoBehaviour {

	public List<ActiveQuest>    quetes; // la liste des quetes du joueur
	public List<EventOccured>    evenements; // la liste des évènements survenus
	public QuestPanelManager    panel; // l'interface pour afficher les quetes du joeur
	public EndQuestBoxCallback    endQuestBox; // le panel peremttant d'afficher les quetes viennent de se terminer
	public GUI_Panel    endquestPanel;
	public Queue<ActiveQuest>   infoQuests; // file d'attente pour afficher les quetes terminées
	public bool openedEndQuest; // booléen indiquant si on a actuellement un panel ouvert contenant une question
	public UserData uData; // les données de l'utilisateur
	public List<GalvinorLocation>  ReachableLocations; // la liste des salles où on peut se téléporter
	public List<int>    ReachableEvenements; // la liste des évènements atteignables
	public bool EnabledTeleportation; // booléen indiquant si les téléportations sont actives
	public TravelPanel  teleportPanel; // le panel permettant de se téléporter
	public bool teleportationPanelActivated; // booléen permettant de savoir si on affiche la boîte de téléportation
	int majorEvent = -1; // l'identifiant de l'évènement en cours d'attente (si aucun évènement est en attente, il vaut -1)



	// Use this for initialization
	void Start () {
		quetes = new List<ActiveQuest>();
		evenements = new List<EventOccured>();
		infoQuests = new Queue<ActiveQuest>();
		ReachableLocations = new List<GalvinorLocation>();
		Lobby.AddListener(this);
	}


	void OnDestroy(){
		Lobby.RemoveListener(this);
	}
	// Update is called once per frame
	void Update () {
	
	}

    [RPC]
    public void InitQuests (bool dummy, ActiveQuest[] quests, EventOccured[] events, GalvinorLocation[] teleportLoc, bool activateTeleportationPanel, LobbyMessageInfo info)
    {
		Debug.LogError("Reception quetes/events");
		quetes = new List<ActiveQuest>(quests);
		evenements = new List<EventOccured>(events);
		ReachableLocations = new List<GalvinorLocation>(teleportLoc);
		teleportationPanelActivated = activateTeleportationPanel;
		teleportPanel.Refresh(); // appelé en premier à cause de l'activation à la fin !
		panel.Refresh ();
		teleportPanel.EnableTravel (EnabledTeleportation);
		infoQuests.Clear ();

		// on parcours les quetes pour ne prendre que les actives
		for (int i=0;i<quetes.Count;i++) {
				if(quetes[i].active)
					infoQuests.Enqueue(quetes[i]);
		}
		OpenNextEndedQuest();
	}

	/* Méthode RPC permettant d'envoyer au client les nouvelles quetes associées au joueur (elles sont envoyées ici soit par la réception d'un message du client par le serveur, soit par les conditions de départ) */
	[RPC]
	public void NewQuest(ActiveQuest quest){
		Debug.Log("New quest added");
		// une quête en attente qui commence remplace celle reçue avant
		int i = quetes.FindIndex(q => q.quete.id == quest.quete.id);
		if (i >= 0)
			quetes[i] = quest;
		else
			quetes.Add (quest);
		if(quest.active)
			infoQuests.Enqueue (quest);
		panel.Refresh(); // pour actualiser le panel s'il est activé
		OpenNextEndedQuest();
	}


	/* méthode RPC permettant d'indiquer au client qu'une de ses quêtes est terminée */
	[RPC]
	public void EndQuest(int idQuest){
        SoundManager.Instance.LaunchEvent();
		for (int i=0;i<quetes.Count;i++) {
			if(quetes[i].quete.id == idQuest){
				quetes[i].etat = QuestState.Done; // on se sert du même objet pour changer l'état de la quêete en réussite
				quetes[i].active = true;
				infoQuests.Enqueue (quetes[i]);
				break;
			}
		}
		panel.Refresh (); // on actualise le panel
		OpenNextEndedQuest ();
	}

	/* méthode RPC permettant d'envoyer au client un nouvel évènement associé au joueur (elles sont envoyées ici soit par la réception d'un message du client par le serveur, soit par les conditions de départ) */
	[RPC]
	public void NewEvent(EventOccured evenement){
		evenements.Add (evenement);
		if (evenement.evenement.type == GalvinorQuest.EventType.Animation) {
			Debug.Log("Démarre animation : "+evenement.evenement.animation);
			var pm = GameObject.Find("ClientManager").GetComponent<PlayerManagerOnClient>();
			for(int i=0;i<pm.pnjList.Count;i++)
				pm.pnjList[i].SendMessage(evenement.evenement.animation,SendMessageOptions.DontRequireReceiver);
		}
			
	}

	/* méthode permettant de basculer l'affichage d'une quete dans le panel */
	public void SwitchQuestState(ActiveQuest questItem){
		questItem.show = !questItem.show;
		uLobby.Lobby.RPC ("ShowQuest", Lobby.lobby, new object[] { questItem.quete.id, questItem.show });
		panel.Refresh ();
	}

	/* méthode permettant de dire que la quête présentée à l'écran a bien été vue */
	public void SeenEndedQuest(){
		ActiveQuest quest = infoQuests.Dequeue ();
		Lobby.RPC ("SeenQuest", Lobby.lobby,new object[] {quest.quete.id,false});
		openedEndQuest = false; // on ferme le panel de fin de quête
		OpenNextEndedQuest (); // on ouvre le panel avec la prochaine quete à indiquer
	}

	/* méthode permettant d'ouvrir le panel de fin de quete */
	public void OpenNextEndedQuest(){
		if (openedEndQuest) // un panel avec une question est déjà ouvert, on attend qu'il se ferme
			return;
		if (infoQuests.Count > 0) { // si on a bien un panel en attente
			endQuestBox.ShowEndedQuest(infoQuests.Peek()); // on demande au panel d'afficher la quete
			GUIManager.Instance.DisplayPanel(endquestPanel,false);
			openedEndQuest = true; // on indique qu'un panel est ouvert
		}
	}

	/* méthode permettant d'indiquer au client qu'un évènement important a eu lieu, et qu'on doit faire un choix pour la suite de l'histoire (version porte coquillages - les 2 joueurs ont galéré pour ouvrir) */
	[RPC]
	public void DisplayMajorChoiceGroup (int majorEv,bool initiator,string[] salle,string[] monument){
		majorEvent = majorEv;
		if (initiator) // si le joueur est celui qui a initié l'action
			endQuestBox.ShowOwnChoiceEvent ();
		else
			endQuestBox.ShowOtherChoiceEvent(salle,monument); // s'il ne l'est pas
		GUIManager.Instance.DisplayPanel (endquestPanel, false);
		openedEndQuest = true;
	}

	/* méthode permettant d'indiquer au client qu'un évènement important a eu lieu, et qu'on doit faire un choix pour la suite de l'histoire (version teleportation - les 2 joueurs ne se sont pas téléportés) */
	[RPC]
	public void DisplayMajorChoiceAlone (int majorEv){
		majorEvent = majorEv;
		endQuestBox.ShowAloneChoiceEvent ();
		GUIManager.Instance.DisplayPanel (endquestPanel, false);
		openedEndQuest = true;
	}

	/* méthode appelée lors de la réponse à une question (choix important) */
	public void AnswerChoice(bool answer){
		uLobby.Lobby.RPC ("ReponseChoixImportant", Lobby.lobby, new object[] { majorEvent, answer });
		majorEvent = -1;
		openedEndQuest = false;
		OpenNextEndedQuest ();
	}

	/* méthode permettant de signaler l'ajout d'une nouvelle salle où on peut se téléporter */
	[RPC]
	public void NewRoomDiscovered(GalvinorLocation ol) {
		ReachableLocations.Add (ol);
		teleportPanel.Refresh ();
	}

	/* méthode permettant de changer l'état de la possibilité de se téléporter */
	[RPC]
	public void EnableTeleportation(bool enable){
			EnabledTeleportation = enable;
			// s'il faut afficher le bouton de la téléportation
			if (teleportationPanelActivated) {
				teleportPanel.EnableTravel (enable);
			}
	}

	/* méthode permettant d'activer le bouton de téléportation */
	[RPC]
	public void ActivateTeleportation(bool dummy){
		teleportationPanelActivated = true;
		teleportPanel.EnableTravel (EnabledTeleportation);
	}

	/* méthode permettant d'aller vers la destination */
	public void TeleportVers(int locationIndex){
		uLobby.Lobby.RPC ("VoyagerVers", Lobby.lobby, new object[] { ReachableLocations [locationIndex].LevelID });
	}

}
