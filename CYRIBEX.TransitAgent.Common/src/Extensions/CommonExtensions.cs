using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CYRIBEX.TransitAgent.Common.Extensions;

public static class CommonExtensions
{
    /// <summary>
    /// Shared by serializing and parsing: camelCase names, enums as strings, nulls left out and
    /// invariant culture.
    /// </summary>
    private static readonly JsonSerializerSettings Settings = new()
    {
        Converters = new List<JsonConverter>{new StringEnumConverter() },
        DateFormatHandling = DateFormatHandling.IsoDateFormat,
        NullValueHandling = NullValueHandling.Ignore,
        ContractResolver = new DefaultContractResolver
        {
            NamingStrategy = new CamelCaseNamingStrategy()
        },
        Formatting = Formatting.Indented,
        Culture = CultureInfo.InvariantCulture
    };

    public static string ToJsonString(this object obj) => JsonConvert.SerializeObject(obj, Settings);

    public static byte[] ToBlob(this object obj)
    {
        var jsonString = JsonConvert.SerializeObject(obj, Settings);
        return Encoding.UTF8.GetBytes(jsonString);
    }

    public static T ToModel<T>(this byte[] blob)
    {
        return ToModel<T>(Encoding.UTF8.GetString(blob));
    }

    public static T ToModel<T>(this string json)
    {
        // The JSON literal "null" yields null here and is reported as an error.
        var result = JsonConvert.DeserializeObject<T>(json, Settings) ?? throw new ArgumentException("Error, deserialization ended with an error, result is null");

        return result;
    }

    public static T ToModelWithJwt<T>(this byte[] blob)
    {
        //десериализуем строку в байтах jwt и записываем результат в result
        var result = JsonConvert.DeserializeObject<T>(DecodeJwt(Encoding.UTF8.GetString(blob)), Settings) ?? throw new ArgumentException("Error, deserialization ended with an error, result is null");

        return result;
    }
    
    public static T ToModelWithJwt<T>(this string jwtString)
    {
        //десериализуем строку в байтах jwt и записываем результат в result
        var result = JsonConvert.DeserializeObject<T>(DecodeJwt(jwtString), Settings) ?? throw new ArgumentException("Error, deserialization ended with an error, result is null");

        return result;
    }

    //действительно нужное extension метод для проверки того что входное value равно одному из массива items
    public static bool In<T>(this T value, params T[] items)
    {
        // Uses the default equality for T, so reference types compare by reference unless Equals
        // is overridden.
        return items.Contains(value);
    }

    /// <summary>
    /// Проверка, содержит ли модель хотя бы одно не-null свойство
    /// </summary>
    /// <typeparam name="T">Тип модели</typeparam>
    /// <param name="model">Модель</param>
    /// <returns>True или False</returns>
    public static bool ValidateModel<T>(this T model)
    {
        // A model with no public properties, or a null model, is reported as empty (false).
        foreach (var property in typeof(T).GetProperties())
        {
            if (model != null && property.GetValue(model) != null)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Проверка того, соответствует ли json модели.
    /// </summary>
    public static bool IsJsonValidForModel<T>(this string json)
    {
        try
        {
            // Парсим JSON в JObject
            var jsonObject = Newtonsoft.Json.Linq.JObject.Parse(json);

            // Получаем свойства модели
            var properties = typeof(T).GetProperties();

            // Проверяем, есть ли все свойства модели в JSON и не отсутствуют ли они
            foreach (var prop in properties)
            {
                // Property names are looked up ignoring case, as in the extra-property check below.
                if (jsonObject.GetValue(prop.Name, StringComparison.OrdinalIgnoreCase) == null && !IsNullable(prop))
                {
                    return false; // Отсутствует обязательное свойство
                }
            }

            // Проверяем, нет ли лишних свойств
            var jsonProperties = jsonObject.Properties().Select(p => p.Name.ToLowerInvariant());
            var modelProperties = properties.Select(p => p.Name.ToLowerInvariant());

            // Any JSON name not matching a model property, ignoring case, makes the whole check
            // fail.
            if (jsonProperties.Except(modelProperties).ToList().Any())
            {
                return false; // В JSON есть лишние свойства
            }
            else
            {
                return true;
            }
        }
        catch (JsonReaderException)
        {
            return false; // Ошибка парсинга, некорректный JSON
        }
    }

    private static bool IsNullable(PropertyInfo prop)
    {
        return !prop.PropertyType.IsValueType || Nullable.GetUnderlyingType(prop.PropertyType) != null;
    }


    private const double DoubleEpsilon = 1e-10;

    /// <summary>
    /// Absolute tolerance, so 1e-10 is strict for large values and loose for tiny ones.
    /// </summary>
    public static bool AreApproximatelyEqual(double value1, double value2, double epsilon = DoubleEpsilon)
    {
        return Math.Abs(value1 - value2) <= epsilon;
    }

    /// <summary>
    /// Метод для раскодирования строки в формате jwt.
    /// </summary>
    /// <param name="jwt">Строка jwt</param>
    /// <returns>Раскодированные полезные данные</returns>
    private static string DecodeJwt(string jwt)
    {
        // The signature is never checked; only the payload is read.
        try
        {
            //разделяем строчку jwt на части
            var parts = jwt.Split('.');
            //берем вторую часть (полезные данные)
            string base64Payload = parts[1];
            //заменяем символы '-' или '_' на '+' или '/' соответственно
            base64Payload = base64Payload.Replace('-', '+');
            // Turns base64url into standard base64 so that Convert can read it.
            base64Payload = base64Payload.Replace('_', '/');
            //добавляем нужное количество дополнительных символов '=' в конец строчки для корректной обработки в Convert.FromBase64String
            switch (base64Payload.Length % 4)
            {
                // A length of 1 modulo 4 is not valid base64 and is rejected by FromBase64String.
                case 2:
                    base64Payload += "==";
                    break;
                case 3:
                    base64Payload += "=";
                    break;
            }
            //декодируем полезные данные снова в байты
            byte[] bytes = Convert.FromBase64String(base64Payload);
            //возвращаем строчку из байтов
            return Encoding.UTF8.GetString(bytes);
        }
        catch (Exception ex)
        {
            // Any failure, including a token without a dot, is reported as ArgumentException with
            // the cause kept.
            throw new ArgumentException("Incorrect jwt string",ex);
        }
    }
}
