/// <summary>
/// Eleven fixed positions run from Id at zero through Id_declencheur at ten.
/// </summary>
public enum EvenementMajeurEnCours
{
    Id = 0,
    Id_evenement = 1,
    Id_groupe = 2,
    Id_user = 3,
    DateDepart = 4,
    Etat = 5,
    ReponseAv = 6,
    ReponseErud = 7,
    ReponseTech = 8,
    ReponseRep = 9,
    Id_declencheur = 10,
};
