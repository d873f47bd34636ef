/*
 * Base for design objects: an id, a name, a display name and a dictionary of named attributes.
 * Attribute values are loosely typed and converted when read back. Clone gives a shallow copy with
 * its own dictionary and wrappers, but the stored values themselves stay shared with the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UntamedTactics.Overworld.Domain.GameDesign;

[Serializable]
public class DataObject
{
    public int Id;
    public string Name;
    public string DisplayName;
    public Dictionary<string, DataAttribute> Attributes = new();

    public virtual DataObject Clone
    {
        get
        {
            // MemberwiseClone copies fields shallowly; without the next line the clone and the
            // original would share one dictionary.
            var clone = (DataObject)MemberwiseClone();
            clone.Attributes = AttributesCopy;
            return clone;
        }
    }

    // A clone's own attributes, so that what changes on the clone leaves the original as it was.
    protected Dictionary<string, DataAttribute> AttributesCopy =>
        Attributes.ToDictionary(a => a.Key, a => new DataAttribute { Value = { OriginalValue = a.Value.Value.OriginalValue } });

    /// <summary>
    /// A missing attribute or a null value gives default(T), and a value already of type T comes
    /// back as it is. A JToken left by JSON loading goes through ToObject, as for a list of tags.
    /// Anything else goes through Convert.ChangeType: a whole number that Json.NET read as long and
    /// asked for as int gives that int, while a value that can't convert throws.
    /// </summary>
    public T ValueOf<T>(string name)
    {
        if (!Attributes.TryGetValue(name, out var attribute)) return default;
        return attribute.Value.Value switch
        {
            null => default,
            T value => value,
            JToken token => token.ToObject<T>(),
            var value => (T)Convert.ChangeType(value, typeof(T))
        };
    }

    public void UpdateValue(string name, object value)
    {
        // Adds the attribute when missing, so setting a new name never throws.
        if (!Attributes.ContainsKey(name)) Attributes.Add(name, new DataAttribute());
        Attributes[name].Value.SetOriginalValue(value);
    }

    public bool HasAttribute(string name)
    {
        return Attributes.ContainsKey(name);
    }

    public DataAttribute AttributeOf(string name)
    {
        // Gives null for a name that has no attribute.
        return Attributes.GetValueOrDefault(name);
    }
}

[Serializable]
public class DataAttribute
{
    public AttributeValue Value = new();
}

[Serializable]
public class AttributeValue
{
    public object OriginalValue;

    public object Value => OriginalValue;

    public void SetOriginalValue(object value)
    {
        OriginalValue = value;
    }
}
