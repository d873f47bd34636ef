/*
 * Describes a loot entry and derives its gold buy price from the item's runtime subtype, its
 * rarity and a random spread. BuyPrice rolls the price once on first read and caches it in a field
 * left out of serialization, so a deserialized item rolls again.
 */
using System;
using Nest.Core.Domain.Data;
using Nest.Core.Util;

namespace UntamedTactics.Overworld.Domain.GameDesign.Loot;

[Serializable]
public class LootItem : DataObject
{
    public string FlavorText;
    public Cost SellPrice;
    public Rarity Rarity;
    public override string ToString()
    {
        return $"{Rarity} {DisplayName}";
    }

    [NonSerialized] private Cost? buyPrice;
    public Cost BuyPrice => buyPrice ??= EvaluateItemPrice();

    public Cost EvaluateItemPrice()
    {
        var price = 0;
        switch (this)
        {
            case Item:
                price = 26;
                break;

            case Rune:
                price = 52;
                break;
            
            case Gem:
                price = 26;
                break;

            case Tome:
                price = 39;
                break;
            
            case Artefact:
                price = 30;
                break;
            default:
                price = 25;
                break;
        }

        // Rare scales the base by 1.25 and Epic by 1.5, truncated: a Rune's 52 becomes 65 or 78.
        // Any other rarity throws.
        switch (Rarity)
        {
            case Rarity.Normal:
                break;
            case Rarity.Rare:
                price = (int)(price * 1.25);
                break;

            case Rarity.Epic:
                price = (int)(price * 1.5);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        // Spreads the price by about 20% either way: 65 lands between 52 and 78 before truncation.
        price = (int)RNG.Range(price * 0.8, price * 1.2);

        return new Cost { Amount = price, CostCurrency = Currency.Gold };
    }
}
