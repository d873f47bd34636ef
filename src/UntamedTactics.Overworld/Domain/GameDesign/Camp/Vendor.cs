/*
 * Vendor stock is held as a list of item names. RefreshStock rebuilds Items from three sources:
 * the fixed StandardStock, a random pick from RandomStock, and names of loot the LootController
 * generates from the per-type counts. BuyItem takes one name back out.
 */
using Nest.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UntamedTactics.Overworld.Domain.GameDesign.Loot;
using Logger = Nest.Core.Logging.Logger;

namespace UntamedTactics.Overworld.Domain.GameDesign.Camp;

[Serializable]
public class Vendor : DataObject
{
    public string VendorId;

    public List<string> StandardStock;
    public List<string> RandomStock;

    public List<string> Items = [];
    public int RandomGemCount = 0;
    public int RandomItemCount = 0;
    public int RandomRuneCount = 0;
    public int RandomTomeCount = 0;
    public int ArtefactCount = 0;
    public int StockCount = 0;



    public bool BuyItem(string itemId)
    {
        // Removes only the first matching name and returns false if the name is not stocked, so
        // duplicate entries stay.
        return Items.Remove(itemId);
    }

    public void RefreshStock(LootController lootController, int bonusGems = 0, int bonusRunes = 0, int bonusItems = 0, int bonusTomes = 0, int bonusArtefacts = 0)
    {
        // Clearing first means a refresh replaces the old stock rather than adding to it.
        Items.Clear();

        if (StandardStock != null && StandardStock.Any())
            Items.AddRange(StandardStock);

        // Random stock is used only when StockCount is positive, and Take caps at the list size:
        // StockCount 5 with 3 entries yields all 3, shuffled.
        if (StockCount > 0 && RandomStock != null && RandomStock.Any())
            Items.AddRange(RandomStock.Randomize().Take(StockCount));

        // Each configured count adds its bonus before generation, e.g. RandomGemCount 2 with
        // bonusGems 1 requests 3 gems; only the generated items' names are kept.
        Items.AddRange(lootController.GenerateVendorLootPool(RandomGemCount + bonusGems, RandomRuneCount + bonusRunes, RandomItemCount + bonusItems, RandomTomeCount + bonusTomes, ArtefactCount + bonusArtefacts).Select(i => i.Name));

        Logger.Log($"[Vendor] Vendor {DisplayName} has {Items.Count} items in stock.");
    }
}
