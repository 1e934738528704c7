/*
 * Holds one name/value pair that cannot change after construction. Equality and hashing both go
 * through the name=value text, so new("a", 1) and new("a", "1") compare equal.
 */
using System;

namespace Elrotix.API.QH360.SDK.Model
{
    internal class MyPostParameter
    {
        public MyPostParameter(string name, Object value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }

        public override string ToString()
        {
            return Name + "=" + this.Value;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (null == obj || typeof(MyPostParameter) != obj.GetType()) return false;
            return this.GetHashCode() == obj.GetHashCode();
        }
    }
}
