/*
 * Records the path of the element that failed to map alongside the inner exception, and carries
 * that path through serialization by writing it in GetObjectData and reading it back in the
 * protected constructor.
 */
using System;
using System.Runtime.Serialization;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Mapper;

/// <summary>
/// Location-aware exception for mapping failures.
/// </summary>
[Serializable]
public class MappingException : Exception
{
  public string? ElementPath { get; private set; }

  public MappingException(string? elementPath, string message, Exception innerException)
    : base(message, innerException)
  {
    ElementPath = elementPath;
  }

  protected MappingException(SerializationInfo serializationInfo, StreamingContext streamingContext)
    : base(serializationInfo, streamingContext)
  {
    // Reads the same key that GetObjectData writes, so the path survives a serialization round
    // trip.
    ElementPath = serializationInfo.GetString(nameof(ElementPath));
  }

  public override void GetObjectData(SerializationInfo info, StreamingContext context)
  {
    // The base data is written first so that message and inner exception are kept along with the
    // path.
    base.GetObjectData(info, context);
    info.AddValue(nameof(ElementPath), ElementPath);
  }
}
