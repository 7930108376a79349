/*
 * One returned dictionary: its Name and its Archive content, held as a string.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Dictionaries;

public class DictionaryResponse
{
    public string Name { get; set; }

    public string Archive { get; set; }
}
