/*
 * Converts Infocrypt requests and responses to and from a plain-text body of name=value pairs
 * joined by '&'. Both directions use reflection over public properties marked with
 * InfocryptFieldAttribute, so only marked properties travel. Request bodies go out as UTF-8
 * text/plain. Responses are rebuilt as a new instance, with each text value converted to its
 * property's type.
 */
using Newtonsoft.Json;
using CYRIBEX.TransitAgent.Integration.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Text;

namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    internal sealed class StringSerializer : IHttpContentSerializer
    {
        public HttpContent Serialize<TRequest>(TRequest data)
        {
            var builder = new StringBuilder();
            bool isFirst = true;
            // typeof(TRequest) is the concrete request type at each ExecuteQuery call. The "id"
            // attribute on the base QueryId is found through inherited attribute lookup, so every
            // body includes the query id.
            foreach(var prop in typeof(TRequest).GetProperties()) 
            { 
                if (!prop.CanRead) { continue; }
                var fieldAttr = prop.GetCustomAttribute<InfocryptFieldAttribute>();
                if (fieldAttr == null) { continue; }
                if (isFirst) 
                {
                    isFirst = false;
                }
                else 
                {
                    builder.Append('&');
                }
                // Values are written as their ToString text; for example, ObjType 0 adds
                // "obj_type=0", and a null property writes just "name=".
                builder.Append($"{fieldAttr.FieldName}={prop.GetValue(data)}");
            }
            return new StringContent(builder.ToString(), Encoding.UTF8, "text/plain");
        }

        public TResponse Deserialize<TResponse>(HttpContent content)
        {
            // Read synchronously, blocking until the whole body is available.
            var str = content.ReadAsStringAsync().GetAwaiter().GetResult();
            var parts = str.Split('&');
            var fields = parts.Select(field => 
                { 
                    // pair[1] keeps only the text up to the next '=', so "data=QUI=" yields "QUI"
                    // and trailing Base64 padding is lost. A part with no '=' throws
                    // IndexOutOfRangeException, and a repeated name makes ToDictionary throw.
                    var pair = field.Split('=');
                    return (pair[0].Trim('"'), pair[1].Trim('"'));
                })
                .ToDictionary(a => a.Item1, a => a.Item2);
            var response = Activator.CreateInstance<TResponse>();
            foreach (var prop in typeof(TResponse).GetProperties())
            {
                if (!prop.CanWrite) { continue; }
                var fieldAttr = prop.GetCustomAttribute<InfocryptFieldAttribute>();
                if (fieldAttr == null) { continue; }
                var fieldValue = fields.GetValueOrDefault(fieldAttr.FieldName);
                // Fields absent from the body leave the property at its default value.
                if (fieldValue == null) { continue; }
                var convert = ConvertStr(fieldValue, prop.PropertyType);
                prop.SetValue(response, convert);
            }
            return response;
        }

        /// <summary>
        /// Enums go through Enum.Parse, which accepts a name or a number. Other types, such as int,
        /// go through Convert.ChangeType, which throws FormatException on text that does not parse.
        /// </summary>
        private static object ConvertStr(string str, Type targetType)
        { 
            if (targetType.IsEnum) 
            {
                return Enum.Parse(targetType, str);
            }
            return Convert.ChangeType(str, targetType);
        }
    }
}
