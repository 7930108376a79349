/*
 * Copies text from XML into an object's writable properties, and turns property values back into
 * text. XPathMap reads the path from each property's XPathAttribute and queries an XDocument or
 * XElement. StmntXPathMap and StmntXPathAlfaBankPaymentMap instead ask each property's
 * CamtXPathAttribute for its value from a statement element. Every value read goes through
 * SetTypedValue, which converts it to the property type, so empty or unparsable text leaves the
 * property as it was. GetTypedValue handles the outbound direction.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace CYRIBEX.TransitAgent.Mapping.Helpers;

public static class ReflectionMapping
{
    #region Camt053
    /// <summary>
    /// Absolute path of the Stmt element under BkToCstmrStmt in a camt.053 document.
    /// </summary>
    private const string Stmt = "/Document/BkToCstmrStmt/Stmt";
    #endregion Camt053
    #region Camt052
    /// <summary>
    /// Absolute path of the Rpt element under BkToCstmrAcctRpt in a camt.052 document.
    /// </summary>
    private const string Rpt = "/Document/BkToCstmrAcctRpt/Rpt";
    #endregion Camt052

    public static void XPathMap<T>(T obj, XDocument xml)
    {
        // Properties come from the static type T, so members that exist only on a derived runtime
        // type are not filled, and read-only properties are skipped.
        foreach (var prop in typeof(T)
                 .GetProperties()
                 .Where(a => a.CanWrite))
        {
            var attribute = prop.GetCustomAttribute(typeof(XPathAttribute)) as XPathAttribute;
            if (attribute == null)
            {
                continue;
            }

            // A path such as "/A/B/@Id" is split into the element path "/A/B" and the attribute
            // name "Id", with the trailing slash trimmed before the lookup.
            if (attribute.Path.Contains('@'))
            {
                var path = attribute.Path.Split("@").FirstOrDefault()?.TrimEnd('/');
                var attrName = attribute.Path.Split("@").LastOrDefault();

                var element = xml.GetXPathElement(path!);
                // A missing element or attribute skips the property, so its current value is kept;
                // the attribute name is matched with no namespace.
                if (element is null
                    || !element.Attributes().Any(a => a.Name == attrName))
                {
                    continue;
                }

                var value = element.Attribute(attrName!)?.Value;
                SetTypedValue(prop, obj!, value);
                continue;
            }
            // A missing element yields null, which SetTypedValue ignores.
            var xmlElement = xml.GetXPathElement(attribute.Path);
            SetTypedValue(prop, obj!, xmlElement?.Value);
        }
    }

    public static void XPathMap<T>(T obj, XElement xml)
    {
        foreach (var prop in typeof(T)
                     .GetProperties()
                     .Where(a => a.CanWrite))
        {
            var attribute = prop.GetCustomAttribute(typeof(XPathAttribute)) as XPathAttribute;
            if (attribute == null)
            {
                continue;
            }

            // Unlike the XDocument overload, a missing element or attribute passes null on, which
            // still leaves the property unchanged; here paths may also be relative to xml itself.
            if (attribute.Path.Contains('@'))
            {
                //Получение значения атрибута
                var path = attribute.Path.Split("@").FirstOrDefault()?.TrimEnd('/');
                var attrName = attribute.Path.Split("@").LastOrDefault();

                //ищем элемент
                var element = xml.GetXPathElement(path!);

                //получаем значение атрибута
                var attrValue = element?.Attribute(attrName!)?.Value;

                //заполняем проперть
                SetTypedValue(prop, obj!, attrValue);
                continue;
            }

            //Получение значения нода
            string? value = null;
            // Multiple joins the text of every matching element with no separator, so two nodes
            // holding "ab" and "cd" give "abcd".
            if (attribute.Multiple)//если нужно получить значения из всех найденных нодов(заранее задизайненных идентичных)
            {
                value = string.Concat((xml.GetXPathElements(attribute.Path) ?? Enumerable.Empty<XElement>())
                    .Select(e => e.Value));
            }
            else
            {
                //ищем элемент
                value = xml.GetXPathElement(attribute.Path)?.Value;
            }

            //заполняем проперть
            SetTypedValue(prop, obj!, value);
        }
    }

    /// <summary>
    /// Each property with a CamtXPathAttribute gets the value that attribute extracts from element,
    /// always with the flag set to true.
    /// </summary>
    public static void StmntXPathMap<T>(T obj, XElement element)
    {
        foreach (var prop in typeof(T)
            .GetProperties()
            .Where(a => a.CanWrite))
        {
            if (prop.GetCustomAttribute(typeof(CamtXPathAttribute)) is not CamtXPathAttribute camtXpathAttribute)
            {
                continue;
            }

            SetTypedValue(prop, obj!, camtXpathAttribute.GetValue(element, true));
        }
    }

    /// <summary>
    /// Uses the runtime type of payment, unlike the generic XPathMap, and filters the INN
    /// properties by the parties' TXID scheme codes before reading values.
    /// </summary>
    public static void StmntXPathAlfaBankPaymentMap<T>(T payment, XElement element, bool isContractorRequired)
    {
        foreach (var prop in payment!.GetType().GetProperties().Where(x => x.CanWrite).ToArray())
        {
            if (prop.GetCustomAttribute(typeof(CamtXPathAttribute)) is not CamtXPathAttribute camtXpathAttribute)
            {
                continue;
            }

            // CdtINN is filled only when the Dbtr party's scheme code is "TXID".
            if (prop.Name == "CdtINN" && element.GetXPathElement("./NtryDtls/TxDtls/RltdPties/Dbtr/Id/OrgId/Othr/SchmeNm/Cd")?.Value != "TXID")
            {
                continue;
            }

            var cdtDbtInd = element.GetXPathElement("./CdtDbtInd")?.Value;

            // With isContractorRequired, DbtrINN is skipped for CRDT entries whose Dbtr code is
            // not TXID and for DBIT entries whose Cdtr code is not TXID, and is filled for any
            // other indicator; for example, DBIT with a TXID Cdtr code is filled. Without the
            // flag, only a TXID Cdtr code lets it through.
            if (prop.Name == "DbtrINN" &&
                (isContractorRequired ?
                (cdtDbtInd == "CRDT" && element.GetXPathElement("./NtryDtls/TxDtls/RltdPties/Dbtr/Id/OrgId/Othr/SchmeNm/Cd")?.Value != "TXID") ||
                (cdtDbtInd == "DBIT" && element.GetXPathElement("./NtryDtls/TxDtls/RltdPties/Cdtr/Id/OrgId/Othr/SchmeNm/Cd")?.Value != "TXID") :
                element.GetXPathElement("./NtryDtls/TxDtls/RltdPties/Cdtr/Id/OrgId/Othr/SchmeNm/Cd")?.Value != "TXID"))
            {
                continue;
            }

            // isContractorRequired is passed on to the attribute's value lookup.
            var value = camtXpathAttribute.GetValue(element, isContractorRequired);

            SetTypedValue(prop, payment, value);
        }
    }

    public static void SetTypedValue(PropertyInfo prop, object target, string? value)
    {
        // Null or empty text never overwrites; the property keeps its value.
        if(string.IsNullOrEmpty(value))
        {
            return;
        }

        if (prop.PropertyType == typeof(double?) || prop.PropertyType == typeof(double))
        {
            // Invariant culture with NumberStyles.Number, so "1,234.50" gives 1234.5; text that
            // fails to parse sets nothing.
            if (double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var outDbl))
            {
                prop.SetValue(target, outDbl);
                return;
            }
        }
        else if (prop.PropertyType == typeof(int?) || prop.PropertyType == typeof(int))
        {
            // NumberStyles.Integer allows no group separators, so "1,000" fails and leaves the
            // property unchanged.
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var outInt))
            {
                prop.SetValue(target, outInt);
                return;
            }
        }

        else if (prop.PropertyType == typeof(DateTime?) || prop.PropertyType == typeof(DateTime))
        {
            // With IgnoreTimeOffsetAttribute, the clock time is kept as written and the offset is
            // dropped, so "10:00+03:00" stores 10:00.
            if (prop.GetCustomAttribute(typeof(IgnoreTimeOffsetAttribute)) is not null)
            {
                if (DateTimeOffset.TryParse(value, null, DateTimeStyles.None, out var outDateTime))
                {
                    prop.SetValue(target, outDateTime.DateTime);
                    return;
                }
            }
            else
            {
                // Parsed with the current culture; text carrying an offset is converted to local
                // time.
                if (DateTime.TryParse(value, out var outDateTime))
                {
                    prop.SetValue(target, outDateTime);
                    return;
                }
            }
        }
        else if (prop.PropertyType == typeof(bool?) || prop.PropertyType == typeof(bool))
        {
            // Accepts only "true" or "false" in any letter case, so "1" fails.
            if (bool.TryParse(value, out var outBool))
            {
                prop.SetValue(target, outBool);
                return;
            }
        }
        else
        {
            // Any other property type receives the raw string, so it must be assignable from
            // string.
            prop.SetValue(target, value);
        }
    }

    /// <summary>
    /// Turns a property's value into text for output, or returns null when the value is missing or
    /// cannot be reparsed; each branch reparses the ToString result.
    /// </summary>
    public static string? GetTypedValue(PropertyInfo prop, object target)
    {
        // ToString uses the current culture, and the parsing in the branches below relies on that.
        var value = prop.GetValue(target)?.ToString();
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        if (prop.PropertyType == typeof(int?) || prop.PropertyType == typeof(int))
        {
            if (int.TryParse(value, out var outInt))
            {
                return outInt.ToString();
            }
            return null;
        }
        else if (prop.PropertyType == typeof(double?) || prop.PropertyType == typeof(double))
        {
            // Parsing with the current culture and printing with the invariant one normalises the
            // decimal mark: under a comma culture, 1.5 prints as "1,5" and comes back as "1.5".
            if (double.TryParse(value, out var outDouble))
            {
                return outDouble.ToString(CultureInfo.InvariantCulture);
            }
            return null;
        }
        else if (prop.PropertyType == typeof(bool?) || prop.PropertyType == typeof(bool))
        {
            if (bool.TryParse(value, out var outBool))
            {
                // bool.ToString gives "True" or "False".
                return outBool.ToString();
            }
            return null;
        }
        else if (prop.PropertyType == typeof(DateTime?) || prop.PropertyType == typeof(DateTime))
        {
            // Dates are written as "yyyy-MM-dd" only; the time of day is discarded. The text holds the
            // stored local time, so it is read back as local and keeps its date.
            if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out var outDateTime))
            {
                //Пространство МСТ не поддерживает смещения времени
                return outDateTime.ToLocalTime().ToString("yyyy-MM-dd");
            }
            return null;
        }

        // Strings and other types are returned as their ToString text; an enum, for example, gives
        // its member name.
        return value;
    }
}
