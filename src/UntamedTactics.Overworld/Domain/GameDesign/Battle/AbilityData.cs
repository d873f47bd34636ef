/*
 * Ability definition whose data lives in keyed attributes on the DataObject base. Gem is read and
 * written through the "Gem" key, and the tag helpers read the "Tags" list, extend it and write it
 * back. Clone builds a new instance carrying the name, display name and every attribute.
 */
using Nest.Core;
using Nest.Core.Domain.Data;
using Nest.Core.Util;
using System;
using System.Collections.Generic;

namespace UntamedTactics.Overworld.Domain.GameDesign.Battle;

[Serializable]
public class AbilityData : DataObject
{
    public string Gem
    {
        get => ValueOf<string>("Gem");
        // A null gem is stored as an empty string.
        set => UpdateValue("Gem", value ?? "");
    }

    public override DataObject Clone 
    {
        get
        {
            var clone = new AbilityData();
            clone.Name = Name;
            clone.DisplayName = DisplayName;
            // The clone gets a fresh RNG id, so copy and source never share an Id.
            clone.Id = RNG.NextId;

            foreach (var att in Attributes)
                clone.UpdateValue(att.Key, att.Value.Value.Value);
                
            return clone;
        }
    }

    public void AddTags(List<string> tags)
    {
        var current = ValueOf<List<string>>("Tags");
        current.AddRange(tags);
        UpdateValue("Tags", current);
    }
    public void AddTag(string tag)
    {
        var current = ValueOf<List<string>>("Tags");
        current.Add(tag);
        UpdateValue("Tags", current);
    }
}
