/*
 * Reads a mapping config JSON into a MapperFields object, building each section's named field
 * rules as constant, script or path fields. ReadJson takes the top-level values and then calls
 * DeserializeFieldsSection for the header, the optional checking-account section and the payment
 * section. Each script field is initialized with the converter's one IronPython engine. Errors
 * inside a section are logged rather than thrown, so a faulty section loads partly or empty while
 * the rest of the config still loads.
 */
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Fields;
using Serilog;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ILogger = Serilog.ILogger;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools
{
    public class ConfigJsonConverter : JsonConverter
    {
        /// <summary>
        /// Created once per converter and handed to every ScriptField it builds, so all scripts of
        /// one config share this engine.
        /// </summary>
        private readonly ScriptEngine _engine;

        public ConfigJsonConverter()
        {
            _engine = Python.CreateEngine();
        }
        private static readonly ILogger Log = global::Serilog.Log.ForContext<ConfigJsonConverter>();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Configs are only read; serializing through this converter throws.
            throw new NotSupportedException();
        }

        // Extract fields descriptions from config json
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken sourceJson = JToken.ReadFrom(reader);

            var converterFields = new MapperFields
            {
                Version = (string)sourceJson.SelectToken("Ver"),
                Code = (string)sourceJson.SelectToken("Code"),
                Format = (string)sourceJson.SelectToken("Format"),
                GroupHeader = new FieldsSection()
            };

            // GroupHeader is always created; if the config lacks it, the null token fails inside
            // DeserializeFieldsSection's catch and the section stays empty.
            DeserializeFieldsSection(converterFields.GroupHeader, sourceJson.SelectToken("GroupHeader"));

            // Left null when the config has no such node, which makes Mapper1C write no account
            // block at all.
            if (sourceJson.SelectToken("CheckingAccountGroup") is not null)
            {
                converterFields.CheckingAccountGroup = new FieldsSection();
                DeserializeFieldsSection(converterFields.CheckingAccountGroup, sourceJson.SelectToken("CheckingAccountGroup"));
            }

            // PaymentInfoRoot is an object whose Path string selects the payment elements in the
            // source; a missing or non-string Path leaves the root null.
            var xPath = sourceJson.SelectToken("PaymentInfoRoot.Path") as JValue;
            converterFields.PaymentInfoRoot = xPath?.Value as string;
            converterFields.PaymentInfo = new FieldsSection();
            DeserializeFieldsSection(converterFields.PaymentInfo, sourceJson.SelectToken("PaymentInfo"));

            var jsonValue = sourceJson.SelectToken("AppendNewLine") as JValue;
            // A missing AppendNewLine means false.
            converterFields.AppendNewLine = jsonValue?.ToObject<bool>() ?? false;

            return converterFields;
        }

        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        /// <summary>
        /// Expects a node shaped like { "Fields": { name: rule, ... }, "AppendNewLine": bool } and
        /// adds one entry per property under its JSON name.
        /// </summary>
        private void DeserializeFieldsSection(FieldsSection section, JToken sectionJToken)
        {
            try
            {
                var sectionFields = sectionJToken.SelectToken("Fields").Children();

                foreach (JToken sectionFieldToken in sectionFields)
                {
                    JProperty propertyField = sectionFieldToken as JProperty; 
                    JToken field = propertyField.Value;

                    IConfigField fieldProcessedItem = null;
                    // The three checks are not exclusive: a rule holding several keys ends as Path
                    // over Script over Const, and a rule with none of them is stored as null.
                    if (field.SelectToken("Const") is not null)
                    {
                        fieldProcessedItem = field.ToObject<ConstField>();
                    }
                    if (field.SelectToken("Script") is not null)
                    {
                        fieldProcessedItem = field.ToObject<ScriptField>().Initialize(_engine);
                    }
                    if (field.SelectToken("Path") is not null)
                    {
                        fieldProcessedItem = field.ToObject<PathField>();
                    }

                    section.Fields.Add(propertyField.Name, fieldProcessedItem);
                }

                // Reached only if every field parsed; otherwise NewLine keeps its default false.
                section.NewLine = sectionJToken.SelectToken("AppendNewLine")?.ToObject<bool>() ?? false;
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, so the section keeps whichever fields
                // were added before the failure.
                Log.Error(e, "");
            }
        }
    }
}
