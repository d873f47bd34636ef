/*
 * The loaded design data: every hero, ability, loot, encounter, region, camp and world-setup list,
 * plus the set of names that stay hidden until unlocked. IsAvailable checks a design object's name
 * against that set and an account's unlocked list.
 */
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;
using UntamedTactics.Overworld.Domain.GameDesign.Camp;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

namespace UntamedTactics.Overworld.Domain.GameDesign;

[Serializable]
public class GameDesign
{
    public List<Hero> Heroes = [];
    public List<AbilityData> NeutralAbilities = [];

    public List<Gem> Gems = [];
    public List<Rune> Runes = [];
    public List<Item> Items = [];
    public List<Tome> Tomes = [];
    public List<Artefact> Artefacts = [];

    public List<BattleEncounter> BattleEncounters = [];
    public List<EventEncounter> EventEncounters = [];
    public List<TravellerEncounter> TravellerEncounters = [];

    public List<Region.Region> Regions = [];
    public List<Building> Buildings = [];
    public List<Upgrade> Upgrades = [];

    public List<CompositeEffectData> Effects = [];
    public List<Obstacle> Obstacles = [];
    public List<Minion> Minions = [];

    public Campaign Campaign;
    public Adventure Adventure;
    public List<string> LockedContent = [];

    /// <summary>
    /// An object is available unless its name is locked and not unlocked; with LockedContent ["X"]
    /// and nothing unlocked, "X" is unavailable and "Y" is available.
    /// </summary>
    public bool IsAvailable(DataObject data, List<string> unlockedContent)
    {
        return !LockedContent.Contains(data.Name) || unlockedContent.Contains(data.Name);
    }
}
