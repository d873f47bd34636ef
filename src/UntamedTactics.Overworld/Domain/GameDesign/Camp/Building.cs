/*
 * Serializable camp building data: an optional vendor flagged by HasVendor, unlock state, cost,
 * and bark lines that start empty.
 */
using System;
using System.Collections.Generic;

namespace UntamedTactics.Overworld.Domain.GameDesign.Camp;

[Serializable]
public class Building : DataObject
{
    public Vendor Vendor;
    public bool HasVendor;
    public bool Unlocked;
    public Cost Cost;
    public List<string> Barks = [];
}
