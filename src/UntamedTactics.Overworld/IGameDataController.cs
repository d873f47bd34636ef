/*
 * Read access to the game design, plus lookup of default data by static id: quests, abilities,
 * buffs, units, loot, obstacles and generic objects, with a separate lookup for encounter objects.
 * HasData tells whether a static id is known before any of the Get methods is called with it.
 */
using UntamedTactics.Overworld.Domain.GameDesign;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using UntamedTactics.Overworld.Domain.GameDesign.Quests;

namespace UntamedTactics.Overworld
{
    public interface IGameDataController
    {
        GameDesign GameDesign { get; } 
        Quest GetDefaultQuest(string staticId);
        AbilityData GetDefaultAbility(string staticId);
        DataObject GetDefaultBuff(string staticId);

        bool HasData(string staticId);
        Unit GetDefaultUnit(string staticId);

        LootItem GetDefaultLoot(string staticId);
        Obstacle GetDefaultObstacle(string staticId);

        DataObject GetDefaultObject(string staticId);
        DataObject GetDefaultObjectEncounter(string staticId);
    }
}
