using System;
using System.Collections.Generic;
using System.Linq;
using uLink;
using GalvinorDialogue;
using UnityEngine;

namespace TeltaLor
{
    /// <summary>
    /// Cette classe permet de définir les personnages du jeu.
    /// </summary>
    public class GameCharacter
    {
        #region Variables

        /// <summary>
        /// Nom du personnage.
        /// </summary>
        private string name;

        /// <summary>
        /// Liste des questions d'introduction.
        /// </summary>
        private List<DialogueNode> intros = new List<DialogueNode>();

        /// <summary>
        /// Liste des racines d'arbre de dialogue.
        /// </summary>
        private List<DialogueNode> roots = new List<DialogueNode>();

        /// <summary>
        /// Liste des questions à choix aléatoire.
        /// </summary>
        private List<DialogueNode> idles = new List<DialogueNode>();

        /// <summary>
        /// Question permettant de revenir au début des questions.
        /// </summary>
        private DialogueNode globalRewind;

        /// <summary>
        /// Question permettant de revenir en arrière.
        /// </summary>
        private DialogueNode simpleRewind;

        /// <summary>
        /// Connexion du personnage.
        /// </summary>
        private uLobby.LobbyPeer peer;

        /// <summary>
        /// Position du prsonnage au début.
        /// </summary>
        private Vector3 initPos;

        /// <summary>
        /// Générateur partagé par les tirages des questions à choix aléatoire.
        /// </summary>
        private static System.Random random = new System.Random();

        #endregion

        #region Constructors

        /// <summary>
        /// Constructeur vide.
        /// </summary>
        public GameCharacter() { }

        public GameCharacter(string pName)
        {
            name = pName;
        }

        public GameCharacter(string pName, Vector3 pInitPos, uLobby.LobbyPeer pPeer)
        {
            name = pName;
            initPos = pInitPos;
            peer = pPeer;
        }

        #endregion

        #region Getters and Setters

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public List<DialogueNode> Intros
        {
            get { return intros; }
            set { intros = value; }
        }

        public List<DialogueNode> Roots
        {
            get { return roots; }
            set { roots = value; }
        }

        public List<DialogueNode> Idles
        {
            get { return idles; }
            set { idles = value; }
        }

        public DialogueNode GlobalRewind
        {
            get { return globalRewind; }
            set { globalRewind = value; }
        }

        public DialogueNode SimpleRewind
        {
            get { return simpleRewind; }
            set { simpleRewind = value; }
        }

        public Vector3 InitPos
        {
            get { return initPos; }
            set { initPos = value; }
        }

        public uLobby.LobbyPeer Peer
        {
            get { return peer; }
            set { peer = value; }
        }
        #endregion

        /// <summary>
        /// Renvoie la liste des vidéos dans un ordre défini.
        /// </summary>
        /// <returns>La liste des id des vidéos importantes.</returns>
        public List<string> GetSortedVideos()
        {
            List<string> output = new List<string>();
            List<DialogueNode> queue = new List<DialogueNode>();
            if (!HasVideos())
                return output;
            for (int i = 0; i < intros.Count; i++)
            {
                string id = intros[i].VideoId;
                if (!output.Contains(id))
                    output.Add(id);
            }
            for (int i = 0; i < idles.Count; i++)
            {
                string id = idles[i].VideoId;
                if (!output.Contains(id))
                    output.Add(id);
            }
            if (!output.Contains(globalRewind.VideoId))
                output.Add(globalRewind.VideoId);
            if (!output.Contains(simpleRewind.VideoId))
                output.Add(simpleRewind.VideoId);
            for (int i = 0; i < roots.Count; i++)
            {
                string id = roots[i].VideoId;
                if (!output.Contains(id))
                    output.Add(id);
                queue.AddRange(roots[i].Children);
            }
            for (int j = 0; j < queue.Count; j++)
            {
                string id = queue[j].VideoId;
                if (!output.Contains(id))
                    output.Add(id);
                queue.AddRange(queue[j].Children);
            }
            return output;
        }

        #region Codes réseau
        /// <summary>
        /// Enregistre un GameCharacter pour pouvoir l'utiliser sur le réseau.
        /// Ne serialise que son nom et sa position initiale, car le serveur a juste besoin de le stocker.
        /// </summary>
        static GameCharacter()
        {
            BitStreamCodec.Add<GameCharacter>(ReadGameCharacter, WriteGameCharacter);
        }

        public static void WriteGameCharacter(BitStream stream, object value, params object[] codecOptions)
        {
            GameCharacter character = (GameCharacter)value;
            stream.WriteString(character.name);
            stream.WriteVector3(character.initPos);
        }

        public static GameCharacter ReadGameCharacter(BitStream stream, params object[] codecOptions)
        {
            return new GameCharacter
            {
                name = stream.ReadString(),
                initPos = stream.ReadVector3(),
            };
        }
        #endregion
        /// <summary>
        /// Renvoie une des questions à choix aléatoire.
        /// </summary>
        /// <returns>La question choisie.</returns>
        public DialogueNode GetRandomIdle()
        {
            int index = random.Next(0, idles.Count);
            return idles[index];
        }
        /// <summary>
        /// Informe si le personnage a des vidéos lui appartenant.
        /// </summary>
        /// <returns>Vrai si le personnage a des vidéos, faux sinon.</returns>
        public bool HasVideos()
        {
            if (globalRewind == null || string.IsNullOrEmpty(globalRewind.VideoId))
                return false;
            return true;
        }
    }
}
