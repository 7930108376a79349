/*
 * Pairs a request type with its serialized body; ConvertContent maps that body to a model class
 * through ToModel.
 */
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Adapter;

public class SberbankRequest
{
  public SberbankRequestType Type { get; set; }
  
  public byte[]? Content { get; set; }

  public T? ConvertContent<T>() where T : class, new()
  {
    var content = Content;
    // No body means no model, so the method returns null without calling ToModel.
    if (content == null)
    {
      return null;
    }
    
    return content.ToModel<T>();
  }
}
