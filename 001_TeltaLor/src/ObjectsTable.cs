/*
 * Twenty fixed positions; the French descriptions sit at two to five and the English ones at
 * sixteen to nineteen in the same class order, so each English entry is its French one plus
 * fourteen, for example 2 to 16.
 */
using System;

public enum ObjectsTable
{
    Id = 0,
    Nom = 1,
    Desc_erudit_fr = 2,
    Desc_aventurier_fr = 3,
    Desc_technophile_fr = 4,
    Desc_reporter_fr = 5,
    Type = 6,
    Ref_unity = 7,
    Id_unity = 8,
    Genre = 9,
    Equival = 10,
    Prix = 11,
    Prestige = 12,
    Ev_A_Lancer = 13,
    Ev_Debloqueur = 14,
    Nom_en = 15,
    Desc_erudit_en = 16,
    Desc_aventurier_en = 17,
    Desc_technophile_en = 18,
    Desc_reporter_en = 19
};
