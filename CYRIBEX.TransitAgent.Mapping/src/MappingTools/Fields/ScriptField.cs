using System;
using System.Globalization;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Serilog;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Fields;

/// <summary>
/// A field computed by the Python code in the "Script" key. The code sees the source element as
/// <c>element</c> (an <see cref="IElementWrapper"/>); its value is the value of the expression, or
/// the variable <c>result</c> that the statements set.
/// </summary>
public class ScriptField : IConfigField
{
	public string Script { get; set; } = null!;
	public bool NewLine { get; set; }
	public bool Optional { get; set; }

	private static readonly ILogger Log = global::Serilog.Log.ForContext<ScriptField>();
	private ScriptEngine _engine = null!;
	private CompiledCode _code = null!;

	public IConfigField Initialize(ScriptEngine engine)
	{
		_engine = engine;
		_code = engine.CreateScriptSourceFromString(Script, SourceCodeKind.AutoDetect).Compile();
		return this;
	}

	public bool TryGetValue(IElementWrapper element, out string result)
	{
		// Payments are mapped in parallel on the shared engine, so every call gets its own scope.
		var scope = _engine.CreateScope();
		scope.SetVariable("element", element);
		object? value;
		try
		{
			value = _code.Execute(scope);
			if (scope.TryGetVariable("result", out object? variable))
				value = variable;
		}
		catch (Exception e)
		{
			Log.Error(e, "Script field failed");
			result = null!;
			return false;
		}

		result = value is null ? null! : Convert.ToString(value, CultureInfo.InvariantCulture)!;
		return result is not null;
	}
}
