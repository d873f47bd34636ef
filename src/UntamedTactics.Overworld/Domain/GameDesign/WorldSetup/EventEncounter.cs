/*
 * Encounter subtype whose constructor sets Type to Event.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

[Serializable]
public class EventEncounter : Encounter
{
    public EventEncounter()
    {
        Type = EncounterType.Event;
    }
}
