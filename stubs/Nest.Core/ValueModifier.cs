// Replaces the maker's framework Nest.Core (not served by any registry): a change to a named attribute's value.
using System;

namespace Nest.Core.Domain.Data
{
    public enum ChangeType
    {
        Add,
        Set
    }

    [Serializable]
    public class ValueModifier
    {
        public string AttributeName;
        public ChangeType ChangeType;
        public string Identifier;
        public string Type;
        public string StringValue;
        public int IntValue;
        public float FloatValue;
        public double DoubleValue;
        public bool BoolValue;
        public object Value;
        public int Priority;

        public object ApplyTo(object value)
        {
            return ChangeType == ChangeType.Set ? Value : Convert.ToInt32(value ?? 0) + IntValue;
        }

        public override string ToString()
        {
            return $"{AttributeName} {ChangeType} {(ChangeType == ChangeType.Set ? Value : IntValue)}";
        }
    }
}
