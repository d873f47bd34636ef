/*
 * Battle encounter data with a map, target enemy name, goal and a win condition that defaults to
 * DefeatAll; the constructor sets Type to Battle.
 */
using System;

namespace UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

[Serializable]
public class BattleEncounter : Encounter
{
    public BattleMap Map;
    public string TargetEnemyName;
    public string Goal;
    public WinCondition WinCondition = WinCondition.DefeatAll;

    public BattleEncounter()
    {
        Type = EncounterType.Battle;
    }
}
