/*
 * Checks the XML path helpers and the attribute-driven reflection mapping against one small
 * camt.053 statement whose elements all sit in a default namespace. The path tests expect
 * unprefixed steps, 1-based indexes and descendant steps to resolve, an element's path to be
 * rebuilt by XPathExt, and values or attributes to be set through a path. The mapping tests fill
 * attributed models from the whole document, from its root and from single entries. One test
 * changes the process time zone, so the class joins a collection that never runs alongside other
 * tests.
 */
using System.Xml.Linq;
using CYRIBEX.TransitAgent.Mapping.Helpers;

namespace CYRIBEX.TransitAgent.Tests.Mapping;

/// <summary>
/// TZ and TimeZoneInfo's cached local zone are process-wide, so no other test may run while one
/// test has them changed; DisableParallelization keeps this collection out of parallel runs.
/// </summary>
[CollectionDefinition("LocalTimeZone", DisableParallelization = true)]
public class LocalTimeZoneCollection
{
    /// <summary>Runs the test with the process time zone set to the one given, then puts it back.</summary>
    public static void InZone(string zone, Action test)
    {
        // The variable may be unset, giving null; setting null back in the finally block removes
        // it again, so the process ends as it began.
        var previous = Environment.GetEnvironmentVariable("TZ");
        try
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            // TimeZoneInfo caches the local zone, so without clearing the cache TimeZoneInfo.Local
            // would keep the zone read before TZ changed.
            TimeZoneInfo.ClearCachedData();
            test();
        }
        finally
        {
            // This runs in finally, so the zone is put back even when an assertion inside the test
            // throws.
            Environment.SetEnvironmentVariable("TZ", previous);
            TimeZoneInfo.ClearCachedData();
        }
    }
}

[Collection("LocalTimeZone")] // one test sets the process time zone
public class XmlHelpersTests
{
    /// <summary>
    /// Two entries: a RUB credit of 1500 and a USD debit of 20. In each, one party's identification
    /// scheme is TXID and the other's is OTHR. The balance is written with a thousands separator,
    /// and the creation time carries a +05:00 offset.
    /// </summary>
    private const string Statement = """
        <Document xmlns="urn:iso:std:iso:20022:tech:xsd:camt.053.001.02"><BkToCstmrStmt>
          <GrpHdr><CreDtTm>2024-03-02T09:15:00+05:00</CreDtTm></GrpHdr>
          <Stmt><Acct><Id><Othr><Id>40702810900000000001</Id></Othr></Id><Ccy>RUB</Ccy></Acct>
            <Bal><Amt Ccy="RUB">1,234.50</Amt></Bal>
            <Ntry><Amt Ccy="RUB">1500</Amt><CdtDbtInd>CRDT</CdtDbtInd><NtryDtls><TxDtls><RltdPties>
              <Dbtr><Nm>Ромашка</Nm><Id><OrgId><Othr><Id>7701</Id><SchmeNm><Cd>TXID</Cd></SchmeNm></Othr></OrgId></Id></Dbtr>
              <Cdtr><Nm>Клиент</Nm><Id><OrgId><Othr><Id>7702</Id><SchmeNm><Cd>OTHR</Cd></SchmeNm></Othr></OrgId></Id></Cdtr>
            </RltdPties></TxDtls></NtryDtls></Ntry>
            <Ntry><Amt Ccy="USD">20</Amt><CdtDbtInd>DBIT</CdtDbtInd><NtryDtls><TxDtls><RltdPties>
              <Dbtr><Nm>Клиент</Nm><Id><OrgId><Othr><Id>7702</Id><SchmeNm><Cd>TXID</Cd></SchmeNm></Othr></OrgId></Id></Dbtr>
              <Cdtr><Nm>Лютик</Nm><Id><OrgId><Othr><Id>7703</Id><SchmeNm><Cd>OTHR</Cd></SchmeNm></Othr></OrgId></Id></Cdtr>
            </RltdPties></TxDtls></NtryDtls></Ntry>
          </Stmt></BkToCstmrStmt></Document>
        """;

    /// <summary>
    /// Every element is in the camt namespace but no path has a prefix, so each lookup here passes
    /// only if unprefixed steps match the document's default namespace.
    /// </summary>
    [Fact]
    public void XPathHelpers_IgnoreTheDefaultNamespace()
    {
        var xml = XDocument.Parse(Statement);
        var entries = xml.GetXPathElements("/Document/BkToCstmrStmt/Stmt/Ntry").ToList();

        Assert.Equal(2, entries.Count);
        Assert.Equal("20", xml.GetXPathElement("/Document/BkToCstmrStmt/Stmt/Ntry[2]/Amt")!.Value);
        // The same absolute path has to work when it starts from the root element, not only from
        // the document.
        Assert.Equal("20", xml.Root!.GetXPathElement("/Document/BkToCstmrStmt/Stmt/Ntry[2]/Amt")!.Value);
        // Relative paths from an entry work both with a leading "./" and without one.
        Assert.Equal("DBIT", entries[1].GetXPathElement("./CdtDbtInd")!.Value);
        Assert.Equal("Лютик", entries[1].GetXPathElement("NtryDtls/TxDtls/RltdPties/Cdtr/Nm")!.Value);
        Assert.Equal("USD", entries[1].GetXPathAttributeValue("Amt/@Ccy"));
        Assert.Equal("20", xml.GetXElementByPath("/Document/BkToCstmrStmt/Stmt/Ntry[2]/Amt")!.Value); // 1-based, as XPath
        Assert.Equal("USD", xml.GetXElementAttributeValue("/Document/BkToCstmrStmt/Stmt/Ntry[2]/Amt/@Ccy"));
        // Ccy occurs as an element only under Acct; on the Amt elements it is an attribute, which
        // FindElement must not return.
        Assert.Equal("RUB", xml.FindElement("Ccy")!.Value);
        // XElement.Element matches on the full XName, so the Amt child is looked up with the
        // entry's namespace. The expected path gives an index only on the repeated Ntry step, with
        // the first entry as Ntry[1].
        Assert.Equal("/Document/BkToCstmrStmt/Stmt/Ntry[1]/Amt", entries[0].Element(entries[0].Name.Namespace + "Amt")!.XPathExt());
        Assert.Equal("/Document/BkToCstmrStmt/Stmt/Ntry[2]", entries[1].XPathExt());

        // Amt's value changes from 20 to 25. The Rate attribute does not exist yet, so setting it
        // has to create it.
        entries[1].SetXPathElementValue("Amt", "25");
        entries[1].SetXPathElementValue("Amt/@Rate", "90");
        Assert.Equal("25", entries[1].GetXPathElement("Amt")!.Value);
        Assert.Equal("90", entries[1].GetXPathAttributeValue("Amt/@Rate"));
    }

    /// <summary>
    /// Covers the round trip from path to element and back, out-of-range indexes, descendant steps
    /// and overwriting an attribute that already exists.
    /// </summary>
    [Fact]
    public void XPathHelpers_TakeXPathIndexes_DescendantSteps_AndUpdateAnAttribute()
    {
        var xml = XDocument.Parse(Statement);
        var entries = xml.GetXPathElements("/Document/BkToCstmrStmt/Stmt/Ntry").ToList();

        // Assert.Same requires the path built by XPathExt to lead back to the very same node, not
        // just an equal one.
        Assert.Same(entries[0], xml.GetXElementByPath(entries[0].XPathExt()));
        Assert.Same(entries[1], xml.GetXElementByPath(entries[1].XPathExt()));
        // Ntry[3] is out of range for two entries; the lookup must give null rather than throw.
        Assert.Null(xml.GetXElementByPath("/Document/BkToCstmrStmt/Stmt/Ntry[3]"));
        // There are three Amt elements: the balance's and one in each entry. Passing the root's
        // namespace explicitly must give the same count as leaving it out.
        Assert.Equal(3, xml.GetXPathElements("/Document//Amt").Count());
        Assert.Equal(3, xml.GetXPathElements("/Document//Amt", xml.Root!.Name.Namespace).Count());
        Assert.Equal(2, xml.Root!.GetXPathElements("BkToCstmrStmt//Ntry").Count());

        // Here Ccy already exists on Amt, so its value is replaced rather than a second attribute
        // being added.
        entries[1].SetXPathElementValue("Amt/@Ccy", "EUR");
        Assert.Equal("EUR", entries[1].GetXPathAttributeValue("Amt/@Ccy"));
    }

    /// <summary>
    /// Each property's attribute gives the path of its value. The mapping is expected to convert
    /// the text to the property's type.
    /// </summary>
    private class StatementModel
    {
        /// <summary>
        /// Account is given as a base path plus a tail that starts with '/'; the test expects the
        /// two to be joined into the account's Othr/Id path.
        /// </summary>
        [XPath("/Document/BkToCstmrStmt/Stmt", "/Acct/Id/Othr/Id")] public string? Account { get; set; }
        [XPath("/Document/BkToCstmrStmt/Stmt/Bal/Amt/@Ccy")] public string? Currency { get; set; }
        /// <summary>
        /// A double read from "1,234.50" is expected to be 1234.5, so the thousands separator must
        /// be accepted.
        /// </summary>
        [XPath("/Document/BkToCstmrStmt/Stmt/Bal/Amt")] public double Balance { get; set; }
        /// <summary>
        /// IgnoreTimeOffset: the expected value is 09:15 as written, so the +05:00 offset is
        /// dropped instead of being converted to local or UTC time.
        /// </summary>
        [XPath("/Document/BkToCstmrStmt/GrpHdr/CreDtTm"), IgnoreTimeOffset] public DateTime Created { get; set; }
        /// <summary>
        /// With multiple: true, every matching Amt is taken and concatenated with no separator:
        /// 1500 and 20 give "150020".
        /// </summary>
        [XPath("/Document/BkToCstmrStmt/Stmt/Ntry/Amt", multiple: true)] public string? Amounts { get; set; }
    }

    private class EntryModel
    {
        /// <summary>
        /// Of the two paths, the credit entry is expected to yield the debtor's name and the debit
        /// entry the creditor's name, so the side is chosen by the entry's direction.
        /// </summary>
        [CamtXPath("./NtryDtls/TxDtls/RltdPties/Dbtr/Nm", "./NtryDtls/TxDtls/RltdPties/Cdtr/Nm")] public string? Counterparty { get; set; }
        /// <summary>
        /// An int property filled from the text "1500".
        /// </summary>
        [CamtXPath("./Amt")] public int Amount { get; set; }
        [CamtXPath("./NtryDtls/TxDtls/RltdPties/Cdtr/Id/OrgId/Othr/Id")] public string? CdtINN { get; set; }
        [CamtXPath("./NtryDtls/TxDtls/RltdPties/Dbtr/Id/OrgId/Othr/Id")] public string? DbtrINN { get; set; }
    }

    [Fact]
    public void ReflectionMapping_FillsAttributedModels()
    {
        var xml = XDocument.Parse(Statement);
        var statement = new StatementModel();
        ReflectionMapping.XPathMap(statement, xml);
        var fromElement = new StatementModel();
        ReflectionMapping.XPathMap(fromElement, xml.Root!);

        // Created is compared with an unspecified-kind DateTime at 09:15, the clock time in the
        // text.
        Assert.Equal(("40702810900000000001", "RUB", 1234.5, new DateTime(2024, 3, 2, 9, 15, 0)),
            (statement.Account, statement.Currency, statement.Balance, statement.Created));
        // When mapping starts from the root element, the absolute paths must still resolve; here
        // the multi-valued Amounts is checked.
        Assert.Equal("150020", fromElement.Amounts);

        var entries = xml.GetXPathElements("/Document/BkToCstmrStmt/Stmt/Ntry").ToList();
        var credit = new EntryModel();
        ReflectionMapping.StmntXPathMap(credit, entries[0]);
        var debit = new EntryModel();
        ReflectionMapping.StmntXPathMap(debit, entries[1]);
        Assert.Equal(("Ромашка", 1500, "Лютик", 20), (credit.Counterparty, credit.Amount, debit.Counterparty, debit.Amount));

        // INNs are taken only from a party whose identification scheme is TXID
        var creditPayment = new EntryModel();
        ReflectionMapping.StmntXPathAlfaBankPaymentMap(creditPayment, entries[0], true);
        var debitPayment = new EntryModel();
        ReflectionMapping.StmntXPathAlfaBankPaymentMap(debitPayment, entries[1], true);
        // With the flag set to true, the credit entry keeps both ids, and the debit entry keeps
        // only the creditor's id while its debtor id stays null.
        Assert.Equal(("7702", "7701"), (creditPayment.CdtINN, creditPayment.DbtrINN));
        Assert.Equal(("7703", null), (debitPayment.CdtINN, debitPayment.DbtrINN));
    }

    private class DatedModel
    {
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// Asia/Yekaterinburg is UTC+5, the same as the value's offset, so 23:30 there is still the
    /// same calendar day. The date read back must be the date written in the text.
    /// </summary>
    [Fact]
    public void GetTypedValue_KeepsTheDateOfALateHour_EastOfUtc() => LocalTimeZoneCollection.InZone("Asia/Yekaterinburg", () =>
    {
        var prop = typeof(DatedModel).GetProperty(nameof(DatedModel.Date))!;
        var model = new DatedModel();
        // SetTypedValue parses the string according to the property's type, here DateTime.
        ReflectionMapping.SetTypedValue(prop, model, "2024-03-02T23:30:00+05:00");

        // For a DateTime property, GetTypedValue is expected to give date-only text in
        // year-month-day form.
        Assert.Equal("2024-03-02", ReflectionMapping.GetTypedValue(prop, model));
    });
}
