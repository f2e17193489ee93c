/*
 * Holds the client's copy of the shared news messages and keeps it ordered by the last chosen
 * filter. The server sends the full list through ReceiveAllPartage and each new message through
 * ReceiveNewPartage. Both resort with lastFiltre, so a filter picked in the UI stays in force as
 * messages arrive. Votes are sent to the server by message id and are not applied to the local list.
 */
using UnityEngine;
using System.Collections.Generic;
using GarmeRix;

/**
 * Partage client
 * Permet l'echange d'actualités entre les joueurs
 */
public class PartageData : MonoBehaviour {

	private List<PartageMessage> partageList;
	/// <summary>
	/// Defaults to 0, so lists received before any choice are ordered by Time.
	/// </summary>
	private int lastFiltre;
	


	public List<PartageMessage> PartageList {
		get {
			return partageList;
		}
		set {
			partageList = value;
		}
	}
     
	void Awake() {
		DontDestroyOnLoad(this);
		partageList = new List<PartageMessage> ();
	}

	// Use this for initialization
	void Start () {
		uLobby.Lobby.AddListener(this);
		// The codec is registered here so that PartageMessage arguments in the RPCs below can be
		// read.
		PartageMessage.RegisterCodec();
	}

	void OnDestroy() {
		uLobby.Lobby.RemoveListener(this);
	}

	/**
	 * Vote pour une action partagée
	 */
	public void VotePartage(int index){
		uLobby.Lobby.RPC("VotePartage", uLobby.Lobby.lobby, PartageList[index].Id);
	}
    
	/**
	 * Reçoit du serveur (lors de la connexion) toute la liste des PartageMessage
	 * triée selon l'ancienneté
	 */
	[RPC]
	public void ReceiveAllPartage(bool dummy, PartageMessage[] partageInfos)
	{
		PartageList = new List<PartageMessage>(partageInfos);
		SortPartageList(lastFiltre);
	}
    
	/**
	 * Reçoit une nouvelle action partagée d'un client par le serveur.
	 */
	[RPC]
	public void ReceiveNewPartage(PartageMessage partageInfo)
	{
		PartageList.Add (partageInfo);
		SortPartageList(lastFiltre);
	}
    
	/**
	 * Trie la liste des actions partagées selon la valeur du filtre
	 * 0 = plus récent
	 * 1 = plus de votes
	 * 2 = ordre alphabétique des pseudos
	 */
	public void SortPartageList(int filtre) {
		// Each case is an insertion sort into temp: every message goes before the first entry it
		// should precede, or at the end if there is none.
		lastFiltre = filtre;
		List<PartageMessage> temp = new List<PartageMessage>();
		switch (filtre) {
			case 0: //plus récent
				if (PartageList.Count > 0)
					temp.Add(PartageList[0]);
                
				//ON TRIE LA LISTE PAR ANCIENNETE
				for (int i = 1;i<PartageList.Count;i++){
					PartageMessage p1 = PartageList[i];
					bool isAdd = false;
					for(int j = 0;j<temp.Count;j++){
						// The strict comparison orders by Time ascending, and equal times keep
						// their arrival order. Example: times 5, 3, 5 come out as 3, 5, 5, with
						// the first 5 still ahead.
						if(p1.Time < temp[j].Time){
							temp.Insert(j, p1);
							isAdd = true;
							break;
						}
					}
					if(!isAdd)
						temp.Add(p1);
				}
				break;
			case 1: //plus de votes
				if (PartageList.Count > 0)
					temp.Add(PartageList[0]);

				//ON TRIE LA LISTE SELON LES VOTES
				for (int i = 1; i<PartageList.Count; i++) {
					PartageMessage p1 = PartageList [i];
					bool isAdd = false;
					for(int j = 0;j<temp.Count;j++){
						// Orders by NbVote ascending; ties keep their arrival order.
						if(p1.NbVote < temp[j].NbVote){
							temp.Insert(j, p1);
							isAdd = true;
							break;
						}
					}
					if(!isAdd)
						temp.Add(p1);
				} 
				break;
			case 2: //alphabétique
				if (PartageList.Count > 0)
					temp.Add(PartageList[0]);
                
				//ON TRIE LA LISTE PAR ORDRE ALPHABETIQUE
				for (int i = 1;i<PartageList.Count;i++){
					PartageMessage p1 = PartageList[i];
					bool isAdd = false;
					for(int j = 0;j<temp.Count;j++){
						// A message goes before the first entry whose AuthorName compares lower,
						// so the result runs from the highest name down. Example: "B", "A", "C"
						// become "C", "B", "A".
						if(temp[j].AuthorName.CompareTo(p1.AuthorName) < 0){
							temp.Insert(j, p1);
							isAdd = true;
							break;
						}
					}
					if(!isAdd)
						temp.Add(p1);
				}
				break;
		}
		// Any filtre other than 0, 1 or 2 leaves temp empty, so the list becomes empty.
		PartageList = temp;
	}
}
