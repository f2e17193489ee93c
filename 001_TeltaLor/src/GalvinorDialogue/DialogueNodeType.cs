namespace GalvinorDialogue {
/// <summary>
/// Type du noeud.
/// </summary>
public enum DialogueNodeType
{
    /// <summary>
    /// Noeuds classiques qui pour l'instant ne servent pas à grand chose
    /// </summary>
	Normal,
    
    /// <summary>
    /// Noeud d'entrée, celui ou une conversation est considérée comme commencée quand le joueur a regardée ce noeud.
    /// Chaque conversation n'a nécessairement qu'un seul noeud de type entrée.
    /// Si il n'y a pas de type entrée, considéré qu'il s'agit de l'ancien mode
    /// </summary>
    Entree,

    /// <summary>
    /// Noeud Idle, utilisé pour servir de base à des NvEvQuestStartRequest pour l'IdleTimer, il faut un
    /// lien conditionnel par NvEvQuestStartRequest et l'autre lien ne va pas forcement nulle part.
    /// De plus, il faut en mettre juste avant les fins.
    /// </summary>
    Idle,

    /// <summary>
    /// Noeud à partir du quel on va considérer qu'une balade dans l'arbre est un rewind pour les quetes temps
    /// Il faut mettre deux noeuds global rewind, un avant l'entrée de l'arbre normal, un à la sortie de l'arbre normal
    /// après les rewind (pour éviter les loops infinis) ils ne doivent pas se dépasser les uns les autres etc...
    /// Il va y avoir une obligation de cohérence des événements, comme pour les redondances
    /// </summary>
    GlobalRewind,

    /// <summary>
    /// Noeud à partir du quel on va considérer qu'une balade dans l'arbre est un rewind pour les quetes temps
    /// Autrement analogue au GlobalRewind, c'est si on veut faire des rewind pas global dans la conversation
    /// </summary>
    SimpleRewind
};
}
