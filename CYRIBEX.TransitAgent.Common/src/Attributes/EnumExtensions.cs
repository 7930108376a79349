/*
 * Extension that reads one attribute of type TAttribute from an enum member by reflection,
 * returning null when there is none.
 */
using System;

namespace CYRIBEX.TransitAgent.Common.Attributes
{
    public static class EnumExtensions
    {
        public static TAttribute GetAttribute<TAttribute>(this Enum value) where TAttribute : Attribute
        {
            if (value == null)
                return null;

            try
            {
                // A flags combination or undefined value has no member with that ToString name, so
                // index 0 throws and the catch below returns null.
                var attributes = value.GetType().GetMember(value.ToString())[0].GetCustomAttributes(typeof(TAttribute), false);

                if (attributes.Length > 0)
                    return (TAttribute)attributes[0];
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }
    }
}
