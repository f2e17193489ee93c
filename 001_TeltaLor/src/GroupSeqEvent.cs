using UnityEngine;
using uLobby;

// Cette classe permet de stocker les infos pour la séquence d'événement de création/edition de groupe
public class GroupSeqEvent
{
	public enum EventType
	{
		CreeGroupe, // Joueur => bouton Créer un groupe
		DemandeGroupe, // Joueur => Envoi d'une demande d'adhésion à un joueur
		AccepteJoueur, // Joueur => Accepte la demande d'adhésion d'un joueur
		RefuseJoueur, // Joueur => Refuse la demande d'adhésion d'un joueur
		DemandeJoueur, // Drapeau => Envoi d'une demande d'adhésion de la part d'un joueur
		AccepteGroupe,// Joueur => Accepte la demande d'adhésion de la part d'un joueur
		RefuseGroupe,// Joueur => Refuse la demande d'adhésion de la part d'un joueur
		
		SupprimeJoueur,// Joueur => On a opté pour la suppression d'un joueur
		
		QuitteGroupe,// Joueur => On a opté pour le quittage du chef
		
		EditionDescription, // Joeueur => Edition de la description du groupe
	}
	
	public TeltaLor.Group grp;
	public GalvinorAccount sender; // Joueur qui a lancé l'interaction
	public GalvinorAccount otherUser; // Joueur qui reçoit l'interaction
	public EventType type;
	public string parameter;
	public string parameter2;
	public bool parameter3; // Niveau groupe
	public int parameter4; // ID groupe
	
	// Empeche les requetes d'édition d'un groupe sans attendre la réponse de la requête précédente en cas de lag
	public void SetGroupActionState(bool state)
	{
		if(sender!=null)
			sender.IsGroupActionRunning = state;
		if(otherUser != null)
			otherUser.IsGroupActionRunning = state;
		if(grp != null)
			grp.isGroupActionRunning = state;
	}
}
