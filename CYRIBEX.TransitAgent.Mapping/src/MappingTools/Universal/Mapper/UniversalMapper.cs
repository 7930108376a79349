/*
 * Converts a source document into one or more target documents by walking a RootMappingSchema. A
 * splitter chosen by the source format yields one reader per contained document. For each, a fresh
 * writer and error dictionary are created, and ProcessElement recurses through the schema,
 * dispatching on its kind to write objects, arrays and values. Values come from each
 * ValueMappingSchema's provider, are validated, then written even if invalid. One list of array
 * indexes is shared down the recursion as a stack, giving each error its full path, and
 * HandleError records the first message per path and logs or throws by policy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Helpers;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Splitters.Swift;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.ValueProvider;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Writers;
using Serilog;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Mapper;

/// <summary>
/// Преобразователь между форматами документов <br/>
/// для каждого нового формата необходимо <br/>
/// реализовать его в IDocumentWriter, IDocumentReader, IElementMapper, IDocumentSplitter( если документ полный бинарник), сам формат добавить в MappingDocumetFormat
/// </summary>
public class UniversalMapper
{
    /// <summary>
    /// Shared static logger tagged with this class as its source context; HandleError and
    /// FindAttributePath write through it.
    /// </summary>
    static readonly Serilog.ILogger Log = Serilog.Log.ForContext<UniversalMapper>();

    /// <summary>
    /// Формат выходного документа
    /// </summary>
    public MappingDocumentFormat? TargetFormat => _mappingSchema.TargetFormat;

    /// <summary>
    /// Формат входного документа
    /// </summary>
    public MappingDocumentFormat? SourceFormat => _mappingSchema.SourceFormat;

    private readonly RootMappingSchema _mappingSchema;
    /// <summary>
    /// Policies passed to HandleError for read or write failures and for validation failures
    /// respectively; both are readonly and set to LogError in the constructor, so errors are logged
    /// and collected, never thrown as MappingException.
    /// </summary>
    private readonly ErrorHandlingPolicy _readWriteErrorHandlingPolicy;
    private readonly ErrorHandlingPolicy _validationErrorHandlingPolicy;

    public UniversalMapper(RootMappingSchema mappingSchema)
    {
        _mappingSchema = mappingSchema;
        _readWriteErrorHandlingPolicy = ErrorHandlingPolicy.LogError;
        _validationErrorHandlingPolicy = ErrorHandlingPolicy.LogError;
    }

    /// <summary>
    /// Преобразует документ
    /// </summary>
    /// <param name="source">Источник</param>
    /// <returns>Выход</returns>
    public virtual IEnumerable<(byte[] data, Encoding encoding, IList<string> errorMessages)>
        MapToByteArray(Stream source)
    {
        // Unsupported source formats throw here, before any document is read.
        var documentSplitter = GetDocumentSplitter(_mappingSchema.SourceFormat);
        var documents = new List<(byte[] data, Encoding encoding, IList<string> errorMessages)>();
        foreach (var sourceDocument in documentSplitter.Split(source, _mappingSchema.SourceEncoding))
        {
            // A new writer per document keeps the output of one document out of the next; only
            // Xml, Json and OneC targets are handled, and anything else throws on the first
            // document.
            IDocumentWriter writer = _mappingSchema.TargetFormat switch
            {
                MappingDocumentFormat.Xml => new XmlStringDocumentWriter(_mappingSchema.TargetEncoding),
                MappingDocumentFormat.Json => new JsonDocumentWriter(),
                MappingDocumentFormat.OneC => new OneCDocumentWriter(),
                _ => throw new Exception($"Target format {_mappingSchema.TargetFormat} is not supported")
            };
            // Errors are keyed by full element path, so a path keeps only the first error raised
            // for it.
            var errorInfos = new Dictionary<string, ErrorInfo>();
            // The root is processed with a null name, which PreprocessElement passes through
            // untouched, and an empty index list that the array cases push into and pop from.
            ProcessElement(null, _mappingSchema, new List<int>(), sourceDocument, writer, errorInfos);
            // Each result pairs the written bytes with the target encoding used to produce them
            // and the plain texts of the collected errors.
            documents.Add(new ValueTuple<byte[], Encoding, IList<string>>(
                writer.SaveToByteArray(_mappingSchema.TargetEncoding), _mappingSchema.TargetEncoding,
                errorInfos.Select(x => x.Value.Text).ToList()));
        }

        // The list is built eagerly, so every document has been mapped before the caller sees any
        // result.
        return documents;
    }

    /// <summary>
    /// Преобразует документ
    /// </summary>
    /// <param name="source">Источник в виде байтового массива</param>
    /// <returns>Выход в виде байтового массива и кодировки</returns>
    public virtual IEnumerable<(byte[] data, Encoding encoding, IList<string> errorMessages)>
        MapToByteArray(byte[] source)
    {
        // The stream is disposed when this method returns, which works because the Stream overload
        // finishes all reading before returning its list.
        using var data = new MemoryStream(source);
        return MapToByteArray(data);
    }
    
   

    /// <summary>
    /// Same flow as MapToByteArray but always into a JsonDocumentWriter, returning the writer's
    /// in-memory Document and the full error dictionary, with error types, instead of bytes; the
    /// schema's target format is ignored here.
    /// </summary>
    public IEnumerable<UniversalDocument> MapToJson(Stream source, Action<int> progressCallback = null)
    {
        var documentSplitter = GetDocumentSplitter(_mappingSchema.SourceFormat);
        var documents = new List<UniversalDocument>();
        var splitDocuments = documentSplitter.Split(source, _mappingSchema.SourceEncoding);

        foreach (var sourceDocument in splitDocuments)
        {
            var writer = new JsonDocumentWriter();
            var errorInfos = new Dictionary<string, ErrorInfo>();
            ProcessElement(null, _mappingSchema, new List<int>(), sourceDocument, writer, errorInfos);
            documents.Add(new UniversalDocument()
            {
                Document = writer.Document,
                ErrorInfo = errorInfos
            });

            // Reports the number of documents mapped so far: 1 after the first, 2 after the
            // second, and so on.
            progressCallback?.Invoke(documents.Count);
        }

        return documents;
    }
    
    public IEnumerable<UniversalDocument> MapToJson(byte[] source, Action<int> progressCallback = null)
    {
        using var data = new MemoryStream(source);
        return MapToJson(data, progressCallback);
    }

    /// <summary>
    /// Получает список передаваемых параметров
    /// </summary>
    /// <returns>Список переданных параметров</returns>
    public ICollection<ReplaceAttributeDto> GetAvaliableReplaces()
    {
        // Projects each replace found in the schema to a DTO holding only its title and path,
        // materialized as an array.
        return MappingSchemaHelpers.GetAllReplaces(_mappingSchema)
            .Select(a => new ReplaceAttributeDto()
            {
                Title = a.Title,
                Path = a.Path
            }).ToArray();
    }

    /// <summary>
    /// Получает путь к атрибуту данных
    /// </summary>
    /// <returns>Путь к атрибуту данных и расшифровка</returns>
    public (string Path, string Title) FindAttributePath(string attribute)
    {
        var result = MappingSchemaHelpers.TryFindPath(_mappingSchema, attribute, out var path, out var title);
        Log.Information("Was attribute ({Attr}) found: {Result} {Path} {Title}", attribute, result, 
            result ? path : string.Empty,
            result ? title : string.Empty);
        // The tuple carries whatever TryFindPath placed in its out values, even when it returned
        // false; only the log blanks them on failure.
        return( path, title );
    }


    /// <summary>
    /// Six source formats have splitters; each call builds a new splitter, and any other format
    /// throws.
    /// </summary>
    private IDocumentSplitter GetDocumentSplitter(MappingDocumentFormat documentFormat)
    {
        return documentFormat switch
        {
            MappingDocumentFormat.Json => new JsonDocumentSplitter(),
            MappingDocumentFormat.Xml => new XmlDocumentSplitter(),
            MappingDocumentFormat.OneC => new OneCDocumentSplitter(),
            MappingDocumentFormat.Swift => new SwiftDocumentSplitter(),
            MappingDocumentFormat.Xls => new XlsDocumentSplitter(),
            MappingDocumentFormat.Xlsx => new XlsxDocumentSplitter(),
            _ => throw new Exception($"Format {documentFormat} is not supported")
        };
    }

    /// <summary>
    /// Central recursion over the schema tree. Every case dereferences writer, so callers must pass
    /// a non-null one. The switch takes the first case whose type matches, and a schema matching
    /// none of them produces no output.
    /// </summary>
    private void ProcessElement(string? name, MappingSchema.MappingSchema schema, IList<int> arrayIndexes,
        IDocumentReader reader, IDocumentWriter? writer,
        Dictionary<string, ErrorInfo> errorInfos)
    {
        // Stops here when PreprocessElement consumes the element as a declaration; it may also
        // rewrite name for XML output.
        if (PreprocessElement(ref name, schema, reader, writer)) return;

        switch (schema)
        {
            case ObjectMappingSchema objectSchema:
                // Objects emit their attributes first, then each property recursively in the
                // enumeration order of Properties, all with the same index list.
                writer!.BeginObject(name, objectSchema);
                ProcessAttributes(schema, arrayIndexes, reader, writer, errorInfos);
                if (objectSchema.Properties != null)
                {
                    foreach (var kv in objectSchema.Properties)
                    {
                        ProcessElement(kv.Key, kv.Value, arrayIndexes, reader, writer, errorInfos);
                    }
                }

                writer.EndObject(name, objectSchema);
                break;
            case TailArrayMappingSchema tailArrayMappingSchema:
            {
                writer!.BeginArray(name, tailArrayMappingSchema);
                // The length is read with no indexes, and each item gets a new list holding only
                // its own position, so enclosing array indexes are not carried into tail items:
                // item 2 sees [2] whatever the outer position.
                var length = reader.GetArrayLength(tailArrayMappingSchema.Path, Array.Empty<int>());
                for (var i = 0; i < length; i++)
                {
                    ProcessElement(tailArrayMappingSchema.ItemElementName ?? name,
                        tailArrayMappingSchema.Items, new List<int> { i }, reader, writer, errorInfos);
                }

                writer.EndArray(name, tailArrayMappingSchema);
                break;
            }
            case FoldArrayMappingSchema foldArrayMappingSchema:
            {
                writer!.BeginArray(name, foldArrayMappingSchema);
                // Builds cumulative path prefixes, one per [*] level: "a[*].b[*]" splits to "a"
                // and ".b", giving "a[*]" and "a[*].b[*]". A final segment without [*] also gets
                // one appended. Indexing arrayList[i - 1] works because each pass adds exactly one
                // entry.
                var splitNode = foldArrayMappingSchema.Path.Split("[*]", StringSplitOptions.RemoveEmptyEntries);
                var arrayList = new List<string>();
                for (int i = 0; i < splitNode.Length; i++)
                {
                    if (arrayList.Count > 0)
                    {
                        arrayList.Add(arrayList[i - 1] + splitNode[i] + "[*]");
                    }
                    else
                    {
                        arrayList.Add(splitNode[i] + "[*]");
                    }
                }

                // Walks every prefix level in turn and emits all innermost items as one flat array
                // between this BeginArray and EndArray.
                ProcessArrayList(0, arrayList, name, foldArrayMappingSchema, arrayIndexes, reader, writer,
                    errorInfos);
                writer.EndArray(name, foldArrayMappingSchema);
                break;
            }
            case ArrayMappingSchema arrayMappingSchema:
            {
                writer!.BeginArray(name, arrayMappingSchema);

                // Iterator readers enumerate items themselves; the index is pushed for the error paths.
                if (reader is IArrayIterator arrayIterator)
                {
                    foreach (var i in arrayIterator.Array(arrayMappingSchema.Path))
                    {
                        arrayIndexes.Add(i);
                        ProcessElement(arrayMappingSchema.ItemElementName ?? name!,
                            arrayMappingSchema.Items,
                            arrayIndexes,
                            reader, writer, errorInfos);
                        // Popping after each item restores the shared list, so siblings and later
                        // elements see the caller's indexes; inside outer item 1, inner item 0 is
                        // processed with [1, 0].
                        arrayIndexes.RemoveAt(arrayIndexes.Count - 1);
                    }
                }
                else
                {
                    // Without an iterator, the count is requested for this path at the current
                    // indexes, and items are visited from 0 to count - 1.
                    var count = reader.GetArrayLength(arrayMappingSchema.Path, arrayIndexes);
                    for (var i = 0; i < count; i++)
                    {
                        arrayIndexes.Add(i);
                        ProcessElement(arrayMappingSchema.ItemElementName ?? name, arrayMappingSchema.Items, arrayIndexes,
                            reader, writer, errorInfos);
                        arrayIndexes.RemoveAt(arrayIndexes.Count - 1);
                    }
                }

                writer.EndArray(name, arrayMappingSchema);
                break;
            }
            case ValueMappingSchema valueSchema:
                writer!.BeginValue(name, valueSchema);
                ProcessAttributes(schema, arrayIndexes, reader, writer, errorInfos);
                ProcessValue(name, arrayIndexes, reader, writer, valueSchema, errorInfos);
                writer.EndValue(name, valueSchema);
                break;
        }
    }

    /// <summary>
    /// Handles one fold level per call: reads the length of arrayList[arrIndex] at the indexes
    /// gathered so far, and for each position either recurses into the next level or, at the last
    /// level, processes the item. With a[*] of length 2 and a[*].b[*] of length 3 for each, six
    /// items are processed with indexes [0,0] through [1,2], appended after any indexes the caller
    /// already held.
    /// </summary>
    private void ProcessArrayList(int arrIndex, List<string> arrayList, string name,
        FoldArrayMappingSchema schema, IList<int> arrayIndexes,
        IDocumentReader reader, IDocumentWriter writer,
        Dictionary<string, ErrorInfo> errorInfos)
    {
        var length = reader.GetArrayLength(arrayList[arrIndex], arrayIndexes);

        for (var i = 0; i < length; i++)
        {
            arrayIndexes.Add(i);
            var newIndex = arrIndex + 1;
            if (arrayList.Count > newIndex)
            {
                ProcessArrayList(arrIndex + 1, arrayList, name, schema, arrayIndexes, reader, writer, errorInfos);
            }
            else
            {
                ProcessElement(schema.ItemElementName ?? name, schema.Items, arrayIndexes, reader, writer, errorInfos);
            }

            // Removing the pushed index keeps the shared list balanced for the next position and
            // for the caller.
            arrayIndexes.RemoveAt(arrayIndexes.Count - 1);
        }
    }

    /// <summary>
    /// Returns true when the element must be skipped. A null name, as for the root, skips both the
    /// rewriting and the declaration check.
    /// </summary>
    private bool PreprocessElement(ref string? name, MappingSchema.MappingSchema schema,
        IDocumentReader reader,
        IDocumentWriter? writer)
    {
        if (name == null)
        {
            return false;
        }

        if (writer is XmlStringDocumentWriter)
        {
            // Strips bracket indexes such as "[3]" or "[12]" from names, since they are not valid
            // in XML element names.
            var regex = new Regex(@"\[\d+\]");
            // The stripped name goes back to the caller through ref, so the Begin, Write and End
            // calls all see it.
            name = regex.Replace(name, "");
        }

        // Names starting with '$' are registered as declarations on readers that store them and
        // produce no output; other readers process them as ordinary elements under the '$' name.
        if (name.StartsWith('$'))
        {
            if (reader is IDeclarationStore declarationStore)
            {
                declarationStore.AddDeclaration(schema);
                return true;
            }
        }

        return false;
    }

    private void ProcessAttributes(MappingSchema.MappingSchema schema, IList<int> arrayIndexes, IDocumentReader reader,
        IDocumentWriter writer, Dictionary<string, ErrorInfo> errorInfos)
    {
        // Every attribute must be a ValueMappingSchema; the cast sits outside the try, so any
        // other kind throws out of the mapping.
        if (schema.Attributes != null)
        {
            foreach (var kv in schema.Attributes)
            {
                var valueSchema = (ValueMappingSchema)kv.Value;
                var value = ReadAndValidate(arrayIndexes, reader, valueSchema, errorInfos);
                try
                {
                    writer.WriteAttribute(kv.Key, value, valueSchema);
                }
                catch (Exception e)
                {
                    // Write failures are recorded as FailedToWrite, and the loop continues with
                    // the next attribute.
                    HandleError("Failed to write value", valueSchema, arrayIndexes, e, _readWriteErrorHandlingPolicy,
                        errorInfos, ErrorType.FailedToWrite);
                }
            }
        }
    }

    /// <summary>
    /// Обработать значение
    /// </summary>
    /// <param name="name">Название элемента</param>
    /// <param name="reader">Объект чтения</param>
    /// <param name="writer">Объект записи</param>
    private void ProcessValue(string? name, IList<int> arrayIndexes, IDocumentReader reader, IDocumentWriter writer,
        ValueMappingSchema valueSchema, Dictionary<string, ErrorInfo> errorInfos)
    {
        // Reading and validation errors do not stop the write; an invalid or null value is still
        // passed to the writer.
        var value = ReadAndValidate(arrayIndexes, reader, valueSchema, errorInfos);


        try
        {
            writer.WriteValue(name, value, valueSchema);
        }
        catch (Exception e)
        {
            HandleError("Не удалось записать значение", valueSchema, arrayIndexes, e, _readWriteErrorHandlingPolicy,
                errorInfos, ErrorType.FailedToWrite);
        }
    }


    /// <summary>
    /// Returns the provider's value, or null when the provider throws. Path-based providers report
    /// FailPath with the path in the message, and others report FailRead. Validation then runs on
    /// the null value, so a required element that failed to read also logs a Required error, but
    /// the dictionary keeps only the earlier read error because both share the same path key.
    /// </summary>
    private object ReadAndValidate(IList<int> arrayIndexes, IDocumentReader reader,
        ValueMappingSchema valueSchema, Dictionary<string, ErrorInfo> errorInfos)
    {
        object value = null;

        try
        {
            value = valueSchema.ValueProvider.GetValue(reader, arrayIndexes, valueSchema.Type);
        }
        catch (Exception e)
        {
            if (valueSchema.ValueProvider is PathValueProvider pathValueProvider)
            {
                HandleError("Не удалось получить значение по пути " + pathValueProvider.Path, valueSchema, arrayIndexes,
                    e, _readWriteErrorHandlingPolicy, errorInfos, ErrorType.FailPath);
            }
            else
            {
                HandleError("Не удалось получить значение из исходного файла", valueSchema, arrayIndexes,
                    e, _readWriteErrorHandlingPolicy, errorInfos, ErrorType.FailRead);
            }
        }

        // The validation result is ignored; the value is returned whether or not it passed.
        ValidateValue(value, valueSchema, errorInfos, arrayIndexes);

        return value;
    }

    /// <summary>
    /// Валидация значения по схеме
    /// </summary>
    /// <param name="value">Значение</param>
    /// <param name="valueSchema">Схема значения</param>
    /// <returns>Успешность выполнения</returns>
    private bool ValidateValue(object value, ValueMappingSchema valueSchema, Dictionary<string, ErrorInfo> errorInfos,
        IList<int> arrayIndexes)
    {
        // Checks run in order (required, empty, minimum length, maximum length, pattern) and stop
        // at the first failure, so each value yields at most one validation error. Lengths are
        // counted on the invariant string: with MinLength 3, the decimal 1.5 of a Number value
        // becomes "1.5" and passes.
        var stringValue = ToStringInvariant(value, valueSchema.Type);

        if (string.IsNullOrEmpty(stringValue) && valueSchema.IsRequired)
        {
            HandleError("Отсутствует обязательное значение", valueSchema, arrayIndexes, null,
                _validationErrorHandlingPolicy, errorInfos, ErrorType.Required);
            return false;
        }

        // An empty optional value passes without length or pattern checks.
        if (string.IsNullOrEmpty(stringValue))
        {
            return true;
        }

        if (valueSchema.MinLength != null && stringValue.Length < valueSchema.MinLength &&
            valueSchema.MinLength.HasValue)
        {
            HandleError(
                $"Длина значения \"{value}\" меньше минимально допустимой ({valueSchema.MinLength} {FormatSymbolWord(valueSchema.MinLength.Value)})",
                valueSchema, arrayIndexes, null, _validationErrorHandlingPolicy, errorInfos, ErrorType.MinLength);
            return false;
        }

        if (valueSchema.MaxLength != null && stringValue.Length > valueSchema.MaxLength &&
            valueSchema.MaxLength.HasValue)
        {
            HandleError(
                $"Длина значения \"{value}\" больше максимально допустимой ({valueSchema.MaxLength} {FormatSymbolWord(valueSchema.MaxLength.Value)})",
                valueSchema, arrayIndexes, null, _validationErrorHandlingPolicy, errorInfos, ErrorType.MaxLength);
            return false;
        }

        // A new Regex is built on each call; IsMatch succeeds on a match anywhere in the string
        // unless the pattern is anchored.
        if (valueSchema.Pattern != null && !new Regex(valueSchema.Pattern).IsMatch(stringValue))
        {
            HandleError($"Значение \"{value}\" не соответствует выражению ({valueSchema.Pattern})", valueSchema,
                arrayIndexes, null, _validationErrorHandlingPolicy, errorInfos, ErrorType.Regex);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only decimals of Number type are formatted with the invariant culture, so 1234.5 becomes
    /// "1234.5" regardless of the current culture; every other value uses its own ToString, which
    /// may follow the current culture.
    /// </summary>
    private string ToStringInvariant(object value, MappingSchema.ValueType type)
    {
        if (value == null)
        {
            return null;
        }

        decimal dvalue;

        if (type == MappingSchema.ValueType.Number && value is decimal)
        {
            dvalue = (decimal)value;
        }
        else
        {
            return value.ToString();
        }

        return dvalue.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Обработка ошибок и исключений
    /// </summary>
    /// <param name="message">Сообщение</param>
    /// <param name="schema">Схема маппинга, в которой произошла ошибка</param>
    /// <param name="arrayIndexes">Индексы массива. Используются для определения полного пути элемента.</param>
    /// <param name="e">Исключение (если имеется)</param>
    /// <param name="errorHandlingPolicy">Политика обработки ошибок валидации</param>
    private void HandleError(string message, MappingSchema.MappingSchema schema, IList<int> arrayIndexes,
        Exception? e, ErrorHandlingPolicy errorHandlingPolicy, Dictionary<string, ErrorInfo> errorInfos,
        ErrorType type)
    {
        // The key combines the schema path with the current indexes; the stored text appends the
        // path and the schema Title, falling back to Description.
        var path = schema.GetFullPath(arrayIndexes);
        // Recording happens before the policy is applied, so even a Fatal error is stored, and a
        // second error on the same path is dropped from the dictionary while still being logged.
        errorInfos.TryAdd(path, new ErrorInfo() { Text = $"{message} {path} {schema.Title ?? schema.Description}", Type = type });

        switch (errorHandlingPolicy)
        {
            case ErrorHandlingPolicy.LogWarning:
                if (e != null)
                    Log.Warning("Element processing warning:\n{Error} in: {Element},\nException: {Exception}", message,
                        path, e.ToString());
                else
                    Log.Warning("Element processing warning:\n{Error} in: {Element}", message, path);
                break;
            case ErrorHandlingPolicy.LogError:
                if (e != null)
                    Log.Error("Element processing error:\n{Error} in: {Element},\nException: {Exception}", message,
                        path, e.ToString());
                else
                    Log.Error("Element processing error:\n{Error} in: {Element}", message, path);
                break;
            // Fatal aborts the whole mapping by throwing MappingException with the path, message
            // and cause.
            case ErrorHandlingPolicy.Fatal:
                throw new MappingException(path, message, e);
            case ErrorHandlingPolicy.Ignore:
                break;
        }
    }

    /// <summary>
    /// Picks the grammatical form of the word символ that agrees with the count, using the
    /// ChooseDeclensionForm extension.
    /// </summary>
    private string FormatSymbolWord(int number) => number.ChooseDeclensionForm("символ", "символа", "символов");
}
