/*
 * Returns a random gold drop, or zero when the chance roll fails, with a bonus that grows with
 * scale; the tuning values are mutable static fields.
 */
using System;
using Nest.Core.Util;

public static class LootSettings
{
    public static int GetGoldAmount(int scale = 1)
    {
        if (RNG.Range(0, 100) > GoldDropChance)
            return 0;

        var gold = RNG.Range(MinGoldDrop, MaxGoldDrop);

        // Scale 3 adds (3 - 1) * 2 = 4; scale 1 adds nothing.
        gold += (scale - 1) * GoldGainPerScale;
        return gold;
    }
    public static int GoldDropChance = 100;
    public static int MinGoldDrop = 10;
    public static int MaxGoldDrop = 20;
    public static int GoldGainPerScale = 2;
}
