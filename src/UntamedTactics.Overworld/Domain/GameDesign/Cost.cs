/*
 * A price: an amount paired with one of three currencies.
 */
using System;


namespace UntamedTactics.Overworld.Domain.GameDesign;

[Serializable]
public struct Cost
{
    public Currency CostCurrency;

    public int Amount;
}

[Serializable]
public enum Currency
{
    Gold,
    Upgrades,
    Artefacts
}
