using System.Globalization;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Newtonsoft.Json.Linq;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.ValueProvider;

/// <summary>
/// Runs a Python body. Each arg (variable name to source path) is read from the source document as
/// text and set as a variable; the value is that of the body expression, or of the variable
/// <c>result</c> that its statements set, converted to the leaf type.
/// </summary>
public class ScriptValueProvider : ValueProvider
{
    private readonly Dictionary<string, string?> _args;
    private readonly string? _body;
    private ScriptEngine _engine = null!;
    private CompiledCode _code = null!;

    public ScriptValueProvider(Dictionary<string, string?>? args, string? body)
    {
        _args = args ?? new Dictionary<string, string?>();
        _body = body;
    }

    public void Initialize(ScriptEngine engine)
    {
        _engine = engine;
        _code = engine.CreateScriptSourceFromString(_body ?? string.Empty, SourceCodeKind.AutoDetect).Compile();
    }

    public override object? GetValue(IDocumentReader reader, IList<int> arrayIndexes, ValueType type)
    {
        var scope = _engine.CreateScope();
        foreach (var (name, path) in _args)
        {
            scope.SetVariable(name, path == null ? null : reader.GetValue(path, arrayIndexes, ValueType.String));
        }

        object? value = _code.Execute(scope);
        if (scope.TryGetVariable("result", out object? variable))
            value = variable;

        return value == null
            ? null
            : JsonDocumentReader.JValueToObject(new JValue(Convert.ToString(value, CultureInfo.InvariantCulture)), type);
    }
}
