/*
 * Event encounter tied to a hero; its constructor runs after EventEncounter's, replacing Event
 * with CharacterEvent.
 */
using System;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;

namespace UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

[Serializable]
public class CharacterEventEncounter : EventEncounter
{
    public Hero Hero;

    public CharacterEventEncounter()
    {
        Type = EncounterType.CharacterEvent;
    }

}
