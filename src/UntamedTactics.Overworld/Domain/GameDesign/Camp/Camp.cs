/*
 * Serializable camp data holding buildings, an encounter and a tribute chest of loot that starts
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using UntamedTactics.Overworld.Domain.GameDesign.WorldSetup;

namespace UntamedTactics.Overworld.Domain.GameDesign.Camp;

[Serializable]
public class Camp : DataObject
{
    public List<Building> Buildings;
    public List<LootItem> TributeChest = [];
    public Encounter Encounter;
    
    public bool CanVisit = false;

    /// <summary>
    /// Takes the vendor of each building with HasVendor set and builds a new list on every read, so
    /// changing the result leaves the camp as it was.
    /// </summary>
    public List<Vendor> Vendors => Buildings.Where(b => b.HasVendor).Select(b => b.Vendor).ToList();
}
