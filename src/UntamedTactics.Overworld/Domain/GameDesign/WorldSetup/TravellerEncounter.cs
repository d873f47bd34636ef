/*
 * Encounter subtype whose constructor sets Type to Traveller.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

[Serializable]
public class TravellerEncounter : Encounter
{
    public TravellerEncounter()
    {
        Type = EncounterType.Traveller;
    }
}
