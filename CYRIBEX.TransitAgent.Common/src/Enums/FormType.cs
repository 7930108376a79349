/*
 * Form kind; Universal is the zero default.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum FormType
    {
        Universal,
        Bank
    }
}
