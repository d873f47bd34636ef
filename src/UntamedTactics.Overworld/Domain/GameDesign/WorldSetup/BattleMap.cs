/*
 * Holds a battle map's definition: its size, its tiles and alternative layouts, of which
 * SelectedLayout supplies the spawns that the derived properties sort by type. Layouts place
 * spawns by Position, matched on coordinates through Position.Equals. SetSpawn replaces whatever
 * sits at a position rather than stacking spawns there. Clone gives a layout copy whose lists and
 * spawn entries are new objects, so edits to it leave the original's spawns intact.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

[Serializable]
public class BattleMap : DataObject
{
    public string Region;
    public int Length;
    public int Width;
    public bool IsInterior;

    public BattleLayout SelectedLayout;
    public List<BattleLayout> Layouts = [];
    
    public List<TileData> Tiles;

    /// <summary>
    /// Keeps only hero spawns that coincide with a listed tile, in Tiles order; a hero spawn with
    /// no matching tile is dropped. Needs SelectedLayout and Tiles to be set.
    /// </summary>
    public List<Position> HeroPositions
    {
        get
        {
            var heroSpawnData = SelectedLayout.Spawns.Where(s => s.SpawnType == SpawnType.Hero).ToList();
            return Tiles.Where(t => heroSpawnData.Any(h => h.Position.Equals(t.Position))).Select(t => t.Position).ToList();
        }
    }

    /// <summary>
    /// Each read filters the selected layout's spawns again and returns a new list.
    /// </summary>
    public List<SpawnData> UnitSpawns => SelectedLayout.Spawns.Where(s => s.SpawnType == SpawnType.Unit).ToList();
    public List<SpawnData> ObstacleSpawns => SelectedLayout.Spawns.Where(s => s.SpawnType == SpawnType.Obstacle).ToList();
    public List<SpawnData> InteractableSpawns => SelectedLayout.Spawns.Where(s => s.SpawnType == SpawnType.Interactable).ToList();

    [Serializable]
    public class TileData
    {
        public Position Position;
        public List<string> Types = [];
    }

    [Serializable]
    public class BattleLayout
    {
        public string Name;
        public List<string> targetInteractableIds = [];
        public List<Position> EscapeTiles = [];
        public List<SpawnData> Spawns = [];

        public List<WinCondition> SupportedWinConditions = [];
        public int SurvivalRoundTarget;
        public string TargetEnemy;
        public string TargetInteractable;
        public string TargetNPC;

        /// <summary>
        /// Builds a fresh copy on every read. Spawn positions are copied, but EscapeTiles holds the
        /// same Position objects as the source.
        /// </summary>
        public BattleLayout Clone => new()
        {
            Name = Name, Spawns = Spawns.Select(s => new SpawnData { Position = new Position { X = s.Position.X, Y = s.Position.Y }, Spawn = s.Spawn, SpawnDisplayName = s.SpawnDisplayName, SpawnType = s.SpawnType, SpawnDelay = s.SpawnDelay, ThreatRange = s.ThreatRange, isPlayerFriendly = s.isPlayerFriendly }).ToList(), targetInteractableIds = targetInteractableIds.ToList(), TargetEnemy = TargetEnemy, EscapeTiles = EscapeTiles.ToList(), SupportedWinConditions = SupportedWinConditions.ToList(), SurvivalRoundTarget = SurvivalRoundTarget, TargetInteractable = TargetInteractable, TargetNPC = TargetNPC
        };

        public void SetSpawn(Position position, SpawnType spawnType, string spawn)
        {
            SetSpawn(new SpawnData { Position = position, Spawn = spawn, SpawnType = spawnType });
        }

        /// <summary>
        /// Clears the position before adding, so a spawn placed here replaces any earlier one at
        /// the same coordinates.
        /// </summary>
        public void SetSpawn(SpawnData spawn)
        {
            ClearSpawn(spawn.Position);
            Spawns.Add(spawn);
        }

        public SpawnData GetSpawn(Position pos)
        {
            // Yields null when no spawn matches or when Spawns is null.
            return Spawns?.FirstOrDefault(s => s.Position.Equals(pos));
        }

        public void ClearSpawn(Position pos)
        {
            Spawns.RemoveAll(s => s.Position.Equals(pos));
        }
    }

    [Serializable]
    public class SpawnData
    {
        public Position Position;
        public string Spawn;
        public string SpawnDisplayName;
        public SpawnType SpawnType;
        public int SpawnDelay = 0;
        public int ThreatRange = 10;
        public bool isPlayerFriendly = false;
    }

    [Serializable]
    public enum SpawnType
    {
        None,
        Unit,
        Hero,
        Obstacle,
        Interactable
    }

    [Serializable]
    public class Position
    {
        public int X;
        public int Y;
        /// <summary>
        /// Two positions are equal when both coordinates match, which is how spawns and tiles are
        /// found by location.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Position position && position.X == X && position.Y == Y;
        }
    }
}
