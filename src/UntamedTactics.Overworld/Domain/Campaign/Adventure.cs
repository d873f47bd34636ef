/*
 * Serializable data holding a list of region names and a required region count.
 */
using UntamedTactics.Overworld.Domain.GameDesign;
using System;
using System.Collections.Generic;
using UntamedTactics.Overworld.Domain.GameDesign.Quests;
using Nest.Core.Util;

[Serializable]
public class Adventure : DataObject
{
    public List<string> AvailableRegions;
    public int RequiredRegions;
}
