/*
 * Builds the typed mapping-schema tree from JSON for Newtonsoft.Json by choosing a concrete class
 * from each node's "type" key: objects (a root object when "sourceFormat" is present), the three
 * array kinds, or a value leaf for anything else. After a node is deserialized, its direct
 * children get their ElementName, Parent and IsRequired from the parent's keys and "required"
 * list. Value leaves get a provider from "path", "const" or "script", checked in that order.
 * Script providers all share one IronPython engine per converter instance, created when the first
 * script is met. Writing is not supported.
 */
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.ValueProvider;
using System.Text;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;

public class MappingSchemaConverter : JsonConverter
{
    private ScriptEngine? _scriptEngine = null;

    static MappingSchemaConverter()
    {
        // Schemas may name code-page encodings such as windows-1251 for the 1C format.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// Creates the engine on first use and adds the TransitLib and Lib folders beside this assembly
    /// to its module search path; the edited list takes effect only when passed back through
    /// SetSearchPaths.
    /// </summary>
    private ScriptEngine ScriptEngine
    {
        get
        {
            if (_scriptEngine == null)
            {
                _scriptEngine = Python.CreateEngine();
                var paths = _scriptEngine.GetSearchPaths();
                string? asmDir = Path.GetDirectoryName(typeof(MappingSchemaConverter).Assembly.Location);
                paths.Add(Path.Combine(asmDir, "TransitLib"));
                paths.Add(Path.Combine(asmDir, "Lib"));
                _scriptEngine.SetSearchPaths(paths);
            }

            return _scriptEngine;
        }
    }

    /// <summary>
    /// The whole node is loaded into a JObject so its keys can be inspected before the concrete
    /// schema class is chosen.
    /// </summary>
    public override object? ReadJson(JsonReader reader, Type type, object? value, JsonSerializer serializer)
    {
        JObject jObject = JObject.Load(reader);
        string? typeName = (string?)jObject.SelectToken("type");
        // The names listed here mark which of this node's properties or attributes are required;
        // without the key, none are.
        string[]? required = jObject.SelectToken("required")?.ToObject<string[]>();
        switch (typeName)
        {
            case "object":
                ObjectMappingSchema objectMappingSchema;
                // Only the root carries "sourceFormat", so its presence is what tells the root
                // apart from a nested object.
                if (jObject.SelectToken("sourceFormat") != null)
                {
                    var rootMappingSchema = jObject.ToObject<RootMappingSchema>(serializer);
                    // A missing encoding name defaults to UTF-8 without a byte order mark;
                    // Encoding.GetEncoding throws for a name it does not know.
                    rootMappingSchema.SourceEncoding =
                        jObject.SelectToken("sourceEncoding") != null
                            ? Encoding.GetEncoding(jObject.SelectToken("sourceEncoding").ToString())
                            : new UTF8Encoding(false); //UTF-8 w/o bom
                    rootMappingSchema.TargetEncoding =
                        jObject.SelectToken("targetEncoding") != null
                            ? Encoding.GetEncoding(jObject.SelectToken("targetEncoding").ToString())
                            : new UTF8Encoding(false); //UTF-8 w/o bom
                    objectMappingSchema = rootMappingSchema;
                    // The root is always required, has no parent, and takes "$" as its element
                    // name.
                    objectMappingSchema.IsRequired = true;
                    objectMappingSchema.ElementName = "$";
                    objectMappingSchema.Parent = null;
                }
                else
                {
                    objectMappingSchema = jObject.ToObject<ObjectMappingSchema>(serializer);
                }

                // Example: "required":["id"] with properties "id" and "name" gives id IsRequired
                // true and name false.
                if (objectMappingSchema.Properties != null)
                    foreach (var p in objectMappingSchema.Properties)
                    {
                        p.Value.ElementName = p.Key;
                        p.Value.Parent = objectMappingSchema;
                        p.Value.IsRequired = required?.Contains(p.Key) ?? false;
                    }

                if (objectMappingSchema.Attributes != null)
                    foreach (var p in objectMappingSchema.Attributes)
                    {
                        p.Value.ElementName = p.Key;
                        p.Value.Parent = objectMappingSchema;
                        p.Value.IsRequired = required != null && required.Contains(p.Key);
                    }

                return objectMappingSchema;
            // CanConvert matches only the base MappingSchema type, so ToObject on a concrete
            // subclass deserializes it without re-entering this converter.
            case "array":
                var arr = jObject.ToObject<ArrayMappingSchema>(serializer);
                // Array items take the element name from ItemElementName and are never required.
                arr.Items.ElementName = arr.ItemElementName;
                arr.Items.Parent = arr;
                arr.Items.IsRequired = false;
                return arr;
            case "foldarray":
                var foldArr = jObject.ToObject<FoldArrayMappingSchema>(serializer);
                foldArr.Items.ElementName = foldArr.ItemElementName;
                foldArr.Items.Parent = foldArr;
                foldArr.Items.IsRequired = false;
                return foldArr;
            case "tailarray":
                var tailArr = jObject.ToObject<TailArrayMappingSchema>(serializer);
                tailArr.Items.ElementName = tailArr.ItemElementName;
                tailArr.Items.Parent = tailArr;
                tailArr.Items.IsRequired = false;
                return tailArr;
            // A missing or unrecognised "type" is read as a value leaf.
            default:
                var valueMappingSchema = jObject.ToObject<ValueMappingSchema>(serializer);
                // A Null leaf returns here, before any provider lookup and before its attributes
                // are linked.
                if (valueMappingSchema.Type == ValueType.Null)
                {
                    valueMappingSchema.ValueProvider = new NullValueProvider();
                    return valueMappingSchema;
                }

                // A "format" of date-time, date or time narrows a String leaf to the matching date
                // type; any other format leaves it as String.
                if (valueMappingSchema.Type == ValueType.String)
                {
                    switch ((string?)jObject.SelectToken("format"))
                    {
                        case "date-time":
                            valueMappingSchema.Type = ValueType.DateTime;
                            break;
                        case "date":
                            valueMappingSchema.Type = ValueType.Date;
                            break;
                        case "time":
                            valueMappingSchema.Type = ValueType.Time;
                            break;
                    }
                }

                // When "path" is present it wins, even if "const" or "script" is also given.
                if (jObject.SelectToken("path") != null)
                {
                    valueMappingSchema.ValueProvider =
                        new PathValueProvider((string?)jObject.SelectToken("path"));
                }
                else if (jObject.SelectToken("const") is JValue constValue)
                {
                    try
                    {
                        // Only a scalar JValue counts as a const; it is converted to the leaf's
                        // type here, so a bad constant fails while the schema loads and not during
                        // mapping.
                        var convertedValue =
                            JsonDocumentReader.JValueToObject(constValue, valueMappingSchema.Type);
                        valueMappingSchema.ValueProvider = new ConstValueProvider(convertedValue);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception($"Failed to convert const value [{constValue}] to type [{valueMappingSchema.Type}]", ex);
                    }
                }
                else if (jObject.SelectToken("script") is JObject scriptJObject)
                {
                    // Each "args" value is cast to a string, and an absent "args" passes null. The
                    // script is initialized against the shared engine while the schema loads.
                    ScriptValueProvider scriptValueProvider = new(
                        ((JObject?)scriptJObject.SelectToken("args"))?.Properties().ToDictionary(p => p.Name, p => (string)p.Value),
                        (string?)scriptJObject.SelectToken("body"));
                    scriptValueProvider.Initialize(ScriptEngine);
                    valueMappingSchema.ValueProvider = scriptValueProvider;
                }
                else
                {
                    // A leaf must name a path, const or script; without any of them the whole
                    // schema fails to load.
                    throw new Exception($"Value provider not defined jObject:{jObject}");
                }

                // A value leaf's attributes are linked the same way as an object's, using this
                // leaf's "required" list.
                if (valueMappingSchema.Attributes != null)
                    foreach (var p in valueMappingSchema.Attributes)
                    {
                        p.Value.ElementName = p.Key;
                        p.Value.Parent = valueMappingSchema;
                        p.Value.IsRequired = required?.Contains(p.Key) ?? false;
                    }

                return valueMappingSchema;
        }
    }

    public override bool CanConvert(Type type)
    {
        return type == typeof(MappingSchema);
    }

    /// <summary>
    /// With CanWrite false the serializer does not call WriteJson for schema objects.
    /// </summary>
    public override bool CanWrite { get; } = false;

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }
}
