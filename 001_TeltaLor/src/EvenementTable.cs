/*
 * Twelve fixed positions from zero to eleven; None1 and None2 hold places six and seven.
 */
using System;

public enum EvenementTable
{
    Id = 0,
    Nom = 1,
    Type = 2,
    Log_evenement_fr = 3,
    Id_public = 4,
    ParametreInt = 5,
    None1 = 6,
    None2 = 7,
    Avancement = 8,
    Ref_anim = 9,
    Log_evenement_en = 10,
    Nom_en = 11
};
