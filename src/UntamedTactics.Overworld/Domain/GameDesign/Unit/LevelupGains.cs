/*
 * Holds a list, empty by default, of gains that each carry only a LevelGainAttribute name.
 */
using System;
using System.Collections.Generic;

namespace UntamedTactics.Overworld.Domain.GameDesign.Unit;

[Serializable]
public class LevelupGains
{
    public List<AttributeGain> AttributeGains = [];
}

[Serializable]
public class AttributeGain
{
    public LevelGainAttribute Name;
}
