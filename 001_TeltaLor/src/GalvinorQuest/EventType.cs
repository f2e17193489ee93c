namespace GalvinorQuest
{
/// <summary>
/// Tous les types d'événements sont ici, tout les types de quete vont utiliser cet enum
/// </summary>
public enum EventType
{
    /// <summary>
    /// Aucun événement
    /// </summary>
    None,

    /// <summary>
    /// Nécessaire à la sortie d'un lieu
    /// </summary>
    Porte,

    /// <summary>
    /// Clique sur un détail
    /// </summary>
    Clic,

    /// <summary>
    /// Possession d'un objet
    /// </summary>
    Objet,

    /// <summary>
    /// Dialogue par un PNJ
    /// </summary>
    Dialogue,

    /// <summary>
    /// Lancement d'une animation (Cinématique d'intro)
    /// </summary>
    Animation,

    /// <summary>
    /// Evenements spéciaux
    /// </summary>
    Special,

    /// <summary>
    /// Déclenché par les action liées au groupe (Nom, création, ajout de membres...)
    /// </summary>
    Groupe,

    /// <summary>
    /// Déclenché par les action liées au parrain (Ponctuels == transmis du Parrain)
    /// </summary>
    Parrain,

    /// <summary>
    /// Déclenché par des ActionExternEvent venant du Manager
    /// </summary>
    ActionExtern,

    /// <summary>
    /// Entrée dans une Pièce. Perenne
    /// </summary>
    NewRoom,

    /// <summary>
    /// Crée un second évènement à réaliser conditionnel au premier. Ponctuel.
    /// </summary>
    BranchEvent
};
}
