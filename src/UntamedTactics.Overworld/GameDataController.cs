/*
 * Loads the game design once from a JSON file and hands out copies of its objects by name, so
 * callers can change what they get without touching the design. Copies are made by serializing to
 * JSON and reading back with the same settings, keeping the runtime type. Lookups scan a fixed
 * list of design collections in order. They take the first object of the requested type with a
 * matching name, or give null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UntamedTactics.Overworld.Domain.GameDesign;
using UntamedTactics.Overworld.Domain.GameDesign.Battle;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using UntamedTactics.Overworld.Domain.GameDesign.Quests;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

namespace UntamedTactics.Overworld
{
    public class GameDataController : IGameDataController
    {
        // Fields of [Serializable] classes, with their initializers; subtypes keep their type.
        public static readonly JsonSerializerSettings JsonSettings = new()
        {
            ContractResolver = new FieldContractResolver { IgnoreSerializableAttribute = false },
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        private class FieldContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// A type with a public parameterless constructor is built by calling that constructor;
            /// other types keep the default contract's creator.
            /// </summary>
            protected override JsonObjectContract CreateObjectContract(Type type)
            {
                var contract = base.CreateObjectContract(type);
                if (type.GetConstructor(Type.EmptyTypes) != null) contract.DefaultCreator = () => Activator.CreateInstance(type);
                return contract;
            }
        }

        public GameDesign GameDesign { get; }

        public GameDataController(string designPath)
        {
            GameDesign = JsonConvert.DeserializeObject<GameDesign>(File.ReadAllText(designPath), JsonSettings);
        }

        /// <summary>
        /// Rebuilt on each access; its order decides ties, so a name shared by a hero and a region
        /// resolves to the hero. Quests from all campaign chapters come last.
        /// </summary>
        private IEnumerable<DataObject> Objects => new IEnumerable<DataObject>[]
        {
            GameDesign.Heroes, GameDesign.NeutralAbilities, GameDesign.Gems, GameDesign.Runes, GameDesign.Items,
            GameDesign.Tomes, GameDesign.Artefacts, GameDesign.BattleEncounters, GameDesign.EventEncounters,
            GameDesign.TravellerEncounters, GameDesign.Regions, GameDesign.Buildings, GameDesign.Upgrades,
            GameDesign.Effects, GameDesign.Obstacles, GameDesign.Minions,
            GameDesign.Campaign.Chapters.SelectMany(c => c.Quests)
        }.SelectMany(o => o);

        public T Copy<T>(T data)
        {
            // Uses the object's runtime type, so a Hero looked up as a Unit stays a Hero; data
            // must not be null, which Find guarantees.
            return (T)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(data, JsonSettings), data.GetType(), JsonSettings);
        }

        private T Find<T>(string staticId) where T : DataObject
        {
            // The type filter runs before the name match, so GetDefaultQuest on an encounter's
            // name gives null.
            var data = Objects.OfType<T>().FirstOrDefault(o => o.Name == staticId);
            return data == null ? null : Copy(data);
        }

        public Quest GetDefaultQuest(string staticId) => Find<Quest>(staticId);
        public AbilityData GetDefaultAbility(string staticId) => Find<AbilityData>(staticId);
        public DataObject GetDefaultBuff(string staticId) => Find<CompositeEffectData>(staticId);
        /// <summary>
        /// Checks the name across all collections regardless of type.
        /// </summary>
        public bool HasData(string staticId) => Objects.Any(o => o.Name == staticId);
        public Unit GetDefaultUnit(string staticId) => Find<Unit>(staticId);
        public LootItem GetDefaultLoot(string staticId) => Find<LootItem>(staticId);
        public Obstacle GetDefaultObstacle(string staticId) => Find<Obstacle>(staticId);
        public DataObject GetDefaultObject(string staticId) => Find<DataObject>(staticId);
        /// <summary>
        /// Only encounters match, though the return type is DataObject, so callers cast the result.
        /// </summary>
        public DataObject GetDefaultObjectEncounter(string staticId) => Find<Encounter>(staticId);
    }
}
