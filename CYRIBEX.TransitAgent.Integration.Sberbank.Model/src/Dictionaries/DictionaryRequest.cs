/*
 * Asks for one dictionary, chosen by a DictionaryType value.
 */
using CYRIBEX.TransitAgent.Integration.Sberbank.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Dictionaries;

public class DictionaryRequest
{
    public DictionaryType DictionaryType { get; set; }
}
