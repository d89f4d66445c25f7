/*
 * Finds a header cell by searching only the first row of a worksheet for a cell whose entire
 * displayed value matches.
 */
using Aspose.Cells;

namespace DraneTia.Output.Helpers
{
    public class AsposeHelper
    {
        public static Aspose.Cells.Cell FindColumn(Cells cells, string headerValue)
        {
            // An empty or null range returns null before any search is set up.
            if (cells == null || cells.MaxDisplayRange.RowCount == 0)
            {
                return null;
            }

            var findOptions = new FindOptions
            {
                LookAtType = LookAtType.EntireContent,
                LookInType = LookInType.Values
            };

            // The search area covers only row 0, from column 0 to the last displayed column.
            CellArea range = default(CellArea);
            range.StartColumn = 0;
            range.EndColumn = cells.MaxDisplayRange.ColumnCount - 1;
            range.StartRow = 0;
            range.EndRow = 0;

            findOptions.SetRange(range);

            return cells.Find(headerValue, null, findOptions);
        }
    }
}
