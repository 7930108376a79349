/*
 * Reads values from an NPOI workbook by cell addresses such as "1:B5" (one-based sheet number,
 * column letters, one-based row) and by addresses relative to arrays declared beforehand.
 * AddDeclaration measures the column run of each array schema and stores it by element name. Later
 * reads shift fixed addresses down past those runs, take array lengths from them and resolve
 * "$"-prefixed paths against their start rows. Declarations therefore need to be added before
 * values are read, and each new declaration's start cell is itself found with the shift from those
 * already stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using NPOI.SS.UserModel;
using CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema;
using ValueType = CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.MappingSchema.ValueType;

namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Readers
{
    internal class XlsDocumentReader : IDocumentReader, IDeclarationStore
    {
        /// <summary>
        /// A path ending in this name yields the one-based position of the current item instead of
        /// a cell value.
        /// </summary>
        private const string ITEM_INDEX_VAR = "$XLSItemIndex";
        private readonly IWorkbook _workBook;
        /// <summary>
        /// Array runs keyed by schema element name; filled by AddDeclaration and used by every cell
        /// lookup and length query.
        /// </summary>
        private readonly Dictionary<string, ArrayDeclaration> _declarations;

        public XlsDocumentReader(IWorkbook workBook)
        {
            _workBook = workBook;
            _declarations = new Dictionary<string, ArrayDeclaration>();
        }

        public void AddDeclaration(MappingSchema.MappingSchema schema)
        {
            // Non-array schemas are ignored.
            if (schema is not ArrayMappingSchema arraySchema)
                return;

            var (sheetIndex, cell) = GetCell(arraySchema.Path);
            int startRowIndex = cell?.RowIndex ?? -1;
            int endRowIndex = startRowIndex;
            // Walks down the column until a missing row or cell, or a cell whose value reads as
            // null (blank, formula or error). A start at zero-based row 4 with values in rows 4 to
            // 6 ends with endRowIndex 7 and is stored as rows 4 to 6, length 3. An empty start
            // cell gives length 0, and an unresolved address gives rows -1 to -2, also length 0.
            while (cell is not null && GetCellValue(cell) is not null)
            {
                cell = cell.Sheet.GetRow(cell.RowIndex + 1)?.GetCell(cell.ColumnIndex);
                endRowIndex += 1;
            }

            // A second schema with the same element name throws, since Dictionary.Add rejects
            // duplicate keys.
            _declarations.Add(schema.ElementName, new ArrayDeclaration(sheetIndex, startRowIndex, endRowIndex - 1));
        }

        public int GetArrayLength(string path, IEnumerable<int> arrayIndexes)
        {
            // Wildcards are dropped so the path matches the element name used as the declaration
            // key; the indexes play no part.
            var re = new Regex(Regex.Escape("[*]"));
            path = re.Replace(path, string.Empty);
            if (_declarations.TryGetValue(path, out ArrayDeclaration declaration))
                return declaration.Length;

            return 0;
        }

        public object GetValue(string path, IEnumerable<int> arrayIndexes, ValueType type)
        {
            if (path.EndsWith(ITEM_INDEX_VAR))
            {
                if (!arrayIndexes.Any())
                    return null;

                // Item 0 is reported as 1.
                return arrayIndexes.First() + 1;
            }

            // Only the first index fills the first "[*]", so only one array level is resolved.
            ApplyArrayIndexes(ref path, arrayIndexes);
            // Paths starting with "$" are array-relative, such as "$Items[2]:C"; all others are
            // fixed addresses.
            ICell cell = path.StartsWith("$") ? GetCellWithDeclaration(path) : GetCell(path).Cell;
            return GetCellValue(cell, type);
        }

        private static void ApplyArrayIndexes(ref string path, IEnumerable<int> arrayIndexes)
        {
            if (!arrayIndexes.Any())
                return;

            var re = new Regex(Regex.Escape("[*]"));
            path = re.Replace(path, $"[{arrayIndexes.First()}]", 1);
        }
        
        private static object GetCellValue(ICell cell, ValueType? valueType = null)
        {
            if (cell is null)
                return null;

            // Numbers come back as double unless a String is requested, in which case they come
            // back as invariant text such as "12.5". Formula, blank and error cells read as null.
            return cell.CellType switch
            {
                CellType.Unknown => cell.StringCellValue,
                CellType.Numeric when valueType is ValueType.String => cell.NumericCellValue.ToString(CultureInfo.InvariantCulture),
                CellType.Numeric => cell.NumericCellValue,
                CellType.String => cell.StringCellValue,
                CellType.Boolean => cell.BooleanCellValue,
                _ => null
            };
        }

        private ICell GetCellWithDeclaration(string path)
        {
            // Path format: declaration key, bracketed item index, colon, column letters.
            // "$Items[2]:C" reads column C two rows below the declared start row, on the declared
            // sheet.
            var re = new Regex(@"^(\$.+)\[(\d+)\]:([A-Z]+)$");
            Match match = re.Match(path);
            if (!match.Success || !_declarations.TryGetValue(match.Groups[1].Value, out ArrayDeclaration declaration))
                return null;

            int rowIndex = declaration.StartRowIndex + int.Parse(match.Groups[2].Value);
            int columnIndex = GetCellIndex(match.Groups[3].Value);

            IRow row = _workBook.GetSheetAt(declaration.SheetIndex).GetRow(rowIndex);
            if (row is null)
                return null;

            return row.GetCell(columnIndex);
        }

        private (int SheetIndex, ICell Cell) GetCell(string path)
        {
            // The sheet number is a single digit, and any text after the row number is ignored.
            var re = new Regex(@"^(\d):([A-Z]+)(\d+)");
            Match match = re.Match(path);
            if (!match.Success)
                return (-1, null);

            int sheetIndex = int.Parse(match.Groups[1].Value) - 1;
            // Rows below an array on the same sheet are shifted down by the array's extra rows, so
            // fixed addresses written for a one-row array still hit the right cell. Example: a
            // five-row array starting above row 10 moves row 10 to row 14.
            int rowIndex = int.Parse(match.Groups[3].Value) - 1;
            int columnIndex = GetCellIndex(match.Groups[2].Value);
            
            // Only arrays starting strictly above the row count, each adding its rows beyond the
            // first.
            int delta = _declarations.Values
                .Where(v => v.SheetIndex == sheetIndex && v.StartRowIndex < rowIndex)
                .Sum(v => v.Length - 1);
            IRow row = _workBook.GetSheetAt(sheetIndex).GetRow(rowIndex+delta);
            if (row is null)
                return (-1, null);

            ICell cell = row.GetCell(columnIndex);
            return (sheetIndex, cell);
        }

        /// <summary>
        /// Turns one or two column letters into a zero-based index: "C" gives 2 and "AB" gives
        /// (0+1)*26+1 = 27. Anything longer, or blank, gives -1.
        /// </summary>
        private static int GetCellIndex(string symbols)
        {
            if (string.IsNullOrWhiteSpace(symbols) || symbols.Length > 2)
                return -1;

            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            if (symbols.Length == 1)
                return letters.IndexOf(symbols[0]);

            return (letters.IndexOf(symbols[0]) + 1) * letters.Length + letters.IndexOf(symbols[1]);
        }

        private record ArrayDeclaration(int SheetIndex, int StartRowIndex, int EndRowIndex)
        {
            /// <summary>
            /// Start and end rows are both inclusive.
            /// </summary>
            public int Length => EndRowIndex - StartRowIndex + 1;
        }
    }
}
