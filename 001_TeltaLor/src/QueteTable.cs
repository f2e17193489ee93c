/*
 * Sixteen fixed positions; the four Disponible entries sit at six to nine, and the English name
 * and description follow at fourteen and fifteen.
 */
using System;

public enum QueteTable
{
    Id = 0,
    Nom_fr = 1,
    Description_fr = 2,
    Type = 3,
    TailleGroupeRequis = 4,
    PrestigeRequis = 5,
    DisponibleErudit = 6,
    DisponibleAventurier = 7,
    DisponibleTechnophile = 8,
    DisponibleReporter = 9,
    PrestigeObtenu = 10,
    EcusObtenu = 11,
    EventDeclenche = 12,
    EventTermine = 13,
    Nom_en = 14,
    Description_en = 15
}
