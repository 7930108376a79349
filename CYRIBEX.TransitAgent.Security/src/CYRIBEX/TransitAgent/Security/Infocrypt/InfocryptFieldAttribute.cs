/*
 * Attribute naming the wire field a property maps to; StringSerializer reads it both to build
 * request bodies and to fill responses.
 */
using System;

namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class InfocryptFieldAttribute : Attribute
    {
        public InfocryptFieldAttribute(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; }
    }
}
