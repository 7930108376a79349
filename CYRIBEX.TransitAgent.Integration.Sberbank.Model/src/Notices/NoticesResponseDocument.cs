/*
 * Notices returned for one date, tied back to a parent document by its number.
 */
namespace CYRIBEX.TransitAgent.Integration.Sberbank.Model.Notices;

public class NoticesResponseDocument
{
    public string ParentDocumentNumber { get; set; }

    public DateTime NoticeDate { get; set; }

    public List<Notice> Notices { get; set; }
}
