/*
 * Turns a 1-based column number into spreadsheet letters; zero or less gives an empty string.
 */
using System;

namespace TALTETRA.Common
{
    public static class MsExcel
    {
        public static string GetExcelColumnName(int columnNumber)
        {
            string columnName = "";

            while (columnNumber > 0)
            {
                // Subtracting 1 maps remainders 0–25 to A–Z; for 28 the remainder 1 gives B, then
                // (28-1)/26 = 1 gives A, so AB.
                int modulo = (columnNumber - 1) % 26;
                columnName = Convert.ToChar('A' + modulo) + columnName;
                columnNumber = (columnNumber - modulo) / 26;
            }
            return columnName;
        }
    }
}
