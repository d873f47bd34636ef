/*
 * Encounter subtype whose constructor sets Type to Memento.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

[Serializable]
public class MementoEncounter : Encounter
{
    public MementoEncounter()
    {
        Type = EncounterType.Memento;
    }
}
