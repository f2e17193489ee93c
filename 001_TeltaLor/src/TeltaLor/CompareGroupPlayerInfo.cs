using System;
using System.Collections.Generic;
using uLink;

namespace TeltaLor
{
    /// <summary>
    /// Classe servant à comparer deux informations de groupes par leur nom.
    /// Permet de réordonner une liste de groupes dans l'ordre alphabétique par nom de groupe grâce à ces données.
    /// </summary>
    public class CompareGName : IComparer<GroupInfo>
    {
        public int Compare(GroupInfo q1, GroupInfo q2)
        {
            return string.Compare(q1.name.ToLower(), q2.name.ToLower(), true);
        }
    }

    public class CompareGPrestige : IComparer<GroupInfo>
    {
        public int Compare(GroupInfo q1, GroupInfo q2)
        {
            return q1.prestige - q2.prestige;
        }
    }

    public class CompareGMember : IComparer<GroupInfo>
    {
        public int Compare(GroupInfo q1, GroupInfo q2)
        {
            return q1.GetCount() - q2.GetCount();
        }
    }
}
