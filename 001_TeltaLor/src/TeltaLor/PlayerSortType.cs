using System.Collections.Generic;
using uLink;

namespace TeltaLor
{
    #region Comparaisons
    /// <summary>
    /// Classe servant à comparer deux informations de joueurs par le nom.
    /// Permet de réordonner une liste de joueurs dans l'ordre alphabétique par nom grâce à ces données.
    /// </summary>
    public class CompareName : IComparer<PlayerInfo>
    {
        public int Compare(PlayerInfo q1, PlayerInfo q2)
        {
            return string.Compare(q1.LoginDisplay.ToLower(), q2.LoginDisplay.ToLower(), true);
        }
    }

    /// <summary>
    /// Classe servant à comparer deux informations de joueurs par le nom de leur groupe.
    /// Permet de réordonner une liste de joueurs dans l'ordre alphabétique par nom de groupe grâce à ces données.
    /// </summary>
    public class CompareGroupName : IComparer<PlayerInfo>
    {
        public int Compare(PlayerInfo q1, PlayerInfo q2)
        {
            return string.Compare(q1.GroupeName.ToLower(), q2.GroupeName.ToLower(), true);
        }
    }

    /// <summary>
    /// Classe servant à comparer deux informations de joueurs par leur classe.
    /// Permet de réordonner une liste de joueurs par 
    /// ordre de classe (Aventurier puis Erudit, Reporter et enfin Technophile) grâce à ces données.
    /// </summary>
    public class CompareClasse : IComparer<PlayerInfo>
    {
        public int Compare(PlayerInfo q1, PlayerInfo q2)
        {
            return (int)q1.Type - (int)q2.Type;
        }
    }
    #endregion
}
