using uLink;
using GalvinorDialogue;
using UnityEngine;

namespace TeltaLor
{
    /// <summary>
    /// Cette classe contient les infos d'un personnage sur une carte.
    /// </summary>
    public class GameCharacterInfo
    {
        /// <summary>
        /// Indique si le personnage est montré au départ.
        /// </summary>
        private bool showAtStart;

        /// <summary>
        /// Nom du personnage.
        /// </summary>
        private string characName = string.Empty;

        /// <summary>
        /// Id de la salle sur laquelle le personnage est présent .
        /// </summary>
        private int roomId = -1;

        /// <summary>
        /// Id de l'événement qui cache le personnage.
        /// </summary>
        private int hideEventId = -1;

        /// <summary>
        /// Id de l'événement qui montre le personnage.
        /// </summary>
        private int showEventId = -1;

        /// <summary>
        /// Constructeur vide.
        /// </summary>
        public GameCharacterInfo() { }

        #region Getters and Setters

        public string CharacName
        {
            get { return characName; }
            set { characName = value; }
        }

        public int RoomId
        {
            get { return roomId; }
            set { roomId = value; }
        }

        public bool ShowAtStart
        {
            get { return showAtStart; }
            set { showAtStart = value; }
        }
        public int HideEventId
        {
            get { return hideEventId; }
            set { hideEventId = value; }
        }

        public int ShowEventId
        {
            get { return showEventId; }
            set { showEventId = value; }
        }
        #endregion
    }
}
