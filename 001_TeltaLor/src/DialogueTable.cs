/*
 * Implicit values run from Id at zero to Reponse_en at fourteen, so reordering members shifts
 * every later number.
 */
using System;

public enum DialogueTable
{
    Id,
    DispoErudit,
    DispoAventurier,
    DispoTechnophile,
    DispoReporter,
    Question_fr,
    Reponse_fr,
    Video,
    Type,
    PNJName,
    OnlyFem,
    OnlyMasc,
    IdEvenementDesactive,
    Question_en,
    Reponse_en
};
