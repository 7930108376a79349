/*
 * Base of the format-specific mappers: a subclass parses its source into an IElementWrapper and
 * calls the protected MapTo1CFormatParallel, which evaluates the configured field rules against
 * it. The header and checking-account fields are read against the document root, and one payment
 * section is built for each element matched by PaymentInfoRoot. Every field becomes a "name=value"
 * line, and MappedDocument writes the lines out in the encoding named by the header's "Кодировка"
 * constant.
 */
using CYRIBEX.TransitAgent.Mapping.MappingTools.Fields;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools
{
    /// <summary>
    /// Base abstract class for format converters
    /// </summary>
    public abstract class Mapper1C
    {
        protected MapperFields Fields;

        static Mapper1C()
        {
            // The 1C exchange format is written in windows-1251, a code page .NET serves only
            // through this provider.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public abstract void MapTo1CFormatParallel(Stream isoDocStream, Stream outputStream);

        /// <summary>
        /// Byte-array wrapper around the stream overload that subclasses implement.
        /// </summary>
        public virtual byte[] MapTo1CFormatParallel(byte[] docBytes)
        {
            using var inputStream = new MemoryStream(docBytes);
            using var outputStream = new MemoryStream();

            MapTo1CFormatParallel(inputStream, outputStream);

            var convertedDocument = new byte[outputStream.Length];
            // The stream was rewound by Form1CDocument, and a MemoryStream returns all of its
            // bytes in this single read.
            outputStream.Read(convertedDocument);

            return convertedDocument;
        }

        protected void MapTo1CFormatParallel(Stream outputStream, IElementWrapper doc)
        {
            var mappedDocument = new MappedDocument
            {
                Header = FillHeader(doc),
                CheckingAccountGroup = FillCheckingAccountGroup(doc),
            };

            // Payment sections are filled in parallel, so field rules, scripts included, may run
            // at the same time on different payments; each section keeps its payment's place.
            IEnumerable<IElementWrapper> paymentRoots = doc.GetPathElements(Fields.PaymentInfoRoot).ToList();
            // ToList above fixes the sequence once, so its count sizes this array and each index
            // from Parallel.ForEach names the same payment.
            var sections = new IEnumerable<string>[paymentRoots.Count()];

            Parallel.ForEach(
                paymentRoots,
                (payment, _, index) =>
                {
                    sections[index] =
                        FillPaymentInfo(payment);
                });

            mappedDocument.Sections = sections;
            mappedDocument.Form1CDocument(outputStream, Fields.AppendNewLine, GetEncodingForExport());
        }

        protected Mapper1C(MapperFields mapperFields)
        {
            Fields = mapperFields;
        }

        // Заполняем первый раздел - Заголовок документа
        protected List<string> FillHeader(IElementWrapper groupHeaderSection)
        {
            var section = FillSection(groupHeaderSection, Fields.GroupHeader);
            // The flag adds one blank line after the header block.
            if (Fields.GroupHeader.NewLine)
            {
                section.Add(Environment.NewLine);
            }

            return section;
        }

        // Заполняем третий раздел - Учет по счету (в данном формате может быть пустым)
        protected List<string> FillCheckingAccountGroup(IElementWrapper checkingAccountSection)
        {
            var section = new List<string>();
            
            // With no account section configured, the result is an empty list and nothing is
            // written between header and payments.
            if (Fields.CheckingAccountGroup != null)
            {
                section.Add("СекцияРасчСчет" + Environment.NewLine);
                section.AddRange(FillSection(checkingAccountSection, Fields.CheckingAccountGroup));
                section.Add("КонецРасчСчет" + Environment.NewLine);
                if (Fields.CheckingAccountGroup.NewLine)
                {
                    section.Add(Environment.NewLine);
                }
            }

            return section;
        }

        // Заполняем секции с инфо о платежах
        protected List<string> FillPaymentInfo(IElementWrapper paymentSection)
        {
            var section = FillSection(paymentSection, Fields.PaymentInfo);

            // Ends as "КонецДокумента" plus a newline, or plus two newlines when the section's
            // NewLine is set, which leaves a blank line before the next document.
            string lastLine = "КонецДокумента";
            AppendNewLine(ref lastLine);
            if (Fields.PaymentInfo.NewLine)
                AppendNewLine(ref lastLine);

            section.Add(lastLine);
            return section;
        }

        /// <summary>
        /// Turns each configured field into one output string, in the dictionary's enumeration
        /// order.
        /// </summary>
        private List<string> FillSection(IElementWrapper sectionElement, FieldsSection fieldsSection)
        {
            return fieldsSection.Fields.Select(
                    field =>
                    {
                        bool fieldResult = field.Value.TryGetValue(sectionElement, out string value);

                        // An optional field whose lookup fails or gives an empty value yields
                        // string.Empty, which adds nothing to the output; a required field is
                        // written even then.
                        if (field.Value.Optional) // If optional, skip if value is empty or does not exist en file
                        {
                            if (!fieldResult || (fieldResult && string.IsNullOrEmpty(value)))
                                return string.Empty;
                        }

                        string messageline = Environment.NewLine;
                        if (field.Value.NewLine)
                        {
                            messageline += Environment.NewLine;
                        }

                        // For example, key "Номер" with value "15" gives "Номер=15" and a newline,
                        // or two newlines when the field's NewLine is set.
                        return field.Key + "=" + value + messageline;
                    })
                .ToList();
        }

        private void AppendNewLine(ref string message1C)
        {
            message1C += Environment.NewLine;
        }

        public Encoding GetEncodingForExport()
        {
            try
            {
                // A missing key, a field that is not a ConstField, or an unknown encoding name all
                // throw and fall back to windows-1251.
                return Encoding.GetEncoding((Fields.GroupHeader.Fields["Кодировка"] as ConstField)?.ConstValue);
            }
            catch
            {
                return Encoding.GetEncoding("windows-1251");
            }
        }
    }
}
