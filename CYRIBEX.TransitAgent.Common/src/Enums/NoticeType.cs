/*
 * Notice kinds numbered from 1, so zero is undefined.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum NoticeType
    {
        Request = 1,
        Entry = 2
    }
}
