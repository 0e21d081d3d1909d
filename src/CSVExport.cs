/*
 * Writes the rows of a DataTable into a semicolon-separated text file, with or without a header
 * line of column names, and can leave out named columns. All four methods follow the same path:
 * open a writer on the target file, turn each cell into text, replace semicolons with underscores,
 * trim surrounding whitespace, and write the text followed by a semicolon, ending each row with a
 * line break. Errors are not thrown to the caller. Instead each method returns a Result whose
 * OpSucceeded is true only when the whole file was written and closed, and whose ErrMsg carries
 * the exception message otherwise.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Data;

namespace De.Torderel.CPWS.Framework.Utils
{
    /// <summary>
    /// Dient zum Exportieren von DataTables in CSV (Semikolon getrennte) Daten.
    /// </summary>
    public static class CSVExport
    {
        /// <summary>
        /// Methode, die die komplette DataTable exportiert.
        /// </summary>
        /// <param name="dtData">DataTable, deren Inhalt extrahiert werden soll.</param>
        /// <param name="strFilePath">Dateipfad, in den die CSV-Datei exportiert werden soll.</param>
        /// <returns>Result object, der besagt, ob die Datei geschrieben werden konnte oder nicht.</returns>
        public static Result ExportData(DataTable dtData, string strFilePath)
        {
            // Starts as failed with an empty message, so only reaching the end of the try block
            // marks success.
            Result fResult = new Result(false, string.Empty);
            StreamWriter sw = null;
            try
            {
                // Creates the file or overwrites an existing one, writing UTF-8 text; a bad path
                // or a missing folder throws here and lands in the catch block.
                sw = new StreamWriter(strFilePath);
                // A null table throws on this access and, like any other exception in the try
                // block, becomes a failed Result.
                foreach (DataRow dr in dtData.Rows)
                {
                    for (int j = 0; j < dr.ItemArray.Count(); j++)
                    {
                        // DBNull becomes an empty string, and numbers and dates are formatted with
                        // the current culture, so the same table can give different text on
                        // machines with other regional settings.
                        string strValue = Convert.ToString(dr[j]);
                        // Replacing instead of quoting keeps every field free of the separator, so
                        // a reader that splits on semicolons gets the same column count on each
                        // row; the original semicolons can't be recovered from the file.
                        strValue = strValue.Replace(";", "_"); //Semikolons im String selbst werden durch einen Unterstrich ersetzt.
                        strValue = strValue.Trim(); //Vor und nachteilige Leerzeichen werden entfernt
                        sw.Write(strValue);
                        // Every field, the last one included, is followed by a separator; for a
                        // row (1, " a;b ", DBNull) the line becomes "1;a_b;;".
                        sw.Write(";");
                    }
                    sw.WriteLine();
                }
                // Success is flagged only after Close has flushed the buffered text to disk, so a
                // failure while flushing still gives a failed Result.
                sw.Close();
                sw.Dispose();
                fResult.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                // The writer is closed on the error path too, so the file is not left locked.
                if (sw != null)
                    sw.Dispose();
                // Any exception is caught and reported only through the Result, so the caller must
                // check OpSucceeded.
                fResult.ErrMsg = "Fehler beim Schreiben der Datei " + strFilePath + ex.Message;
                fResult.OpSucceeded = false;
            }
            return fResult;
        }

        /// <summary>
        /// Methode, die die komplette DataTable exportiert, ausgenommen der Spalten, die in dem strColumnNamesNoExport[]-Array angegeben sind.
        /// </summary>
        /// <param name="dtData">DataTable, deren Inhalt extrahiert werden soll.</param>
        /// <param name="strFilePath">Dateipfad, in den die CSV-Datei exportiert werden soll.</param>
        /// <param name="strColumnNamesNoExport">String[]-Array, welches die Namen der Spalten enthält, die nicht exportiert werden sollen.</param>
        /// <returns>Result object, der besagt, ob die Datei geschrieben werden konnte oder nicht.</returns>
        public static Result ExportData(DataTable dtData, string strFilePath, string[] strColumnNamesNoExport)
        {
            Result fResult = new Result(false, string.Empty);
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(strFilePath);
                foreach (DataRow dr in dtData.Rows)
                {
                    for (int j = 0; j < dr.ItemArray.Count(); j++)
                    {
                        // ItemArray has one entry per column in column order, so index j also
                        // names the column to check; the match is exact and case-sensitive, and a
                        // skipped column writes neither text nor separator. For columns A, B and C
                        // with B excluded, the row (1, 2, 3) gives "1;3;". A null exclusion array
                        // throws here on the first cell, but a table with no rows never reaches
                        // this check.
                        if (!strColumnNamesNoExport.Contains(dtData.Columns[j].ColumnName))
                        {
                            string strValue = Convert.ToString(dr[j]);
                            strValue = strValue.Replace(";", "_"); //Semikolons im String selbst werden durch einen Unterstrich ersetzt.
                            strValue = strValue.Trim(); //Vor und nachteilige Leerzeichen werden entfernt
                            sw.Write(strValue);
                            sw.Write(";");
                        }
                    }
                    sw.WriteLine();
                }
                sw.Close();
                sw.Dispose();
                fResult.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                if (sw != null)
                    sw.Dispose();
                fResult.ErrMsg = "Fehler beim Schreiben der Datei " + strFilePath + ex.Message;
                fResult.OpSucceeded = false;
            }
            return fResult;
        }

        /// <summary>
        /// Methode, die die komplette DataTable exportiert und die Spaltennamen einfügt.
        /// </summary>
        /// <param name="dtData">DataTable, deren Inhalt extrahiert werden soll.</param>
        /// <param name="strFilePath">Dateipfad, in den die CSV-Datei exportiert werden soll.</param>
        /// <returns>Result object, der besagt, ob die Datei geschrieben werden konnte oder nicht.</returns>
        public static Result ExportDataWithColumnNames(DataTable dtData, string strFilePath)
        {
            Result fResult = new Result(false, string.Empty);
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(strFilePath);
                //Spaltennamen einfügen
                foreach (DataColumn dc in dtData.Columns)
                {
                    // Column names get the same cleanup as cell values, and a table with no rows
                    // still gets this header line.
                    string strValue = dc.ColumnName;
                    strValue = strValue.Replace(";", "_");
                    strValue = strValue.Trim();
                    sw.Write(strValue);
                    sw.Write(";");
                }
                // Ends the header line before the data rows start; a table without columns gives
                // an empty first line.
                sw.WriteLine();

                foreach (DataRow dr in dtData.Rows)
                {
                    for (int j = 0; j < dr.ItemArray.Count(); j++)
                    {
                        string strValue = Convert.ToString(dr[j]);
                        strValue = strValue.Replace(";", "_"); //Semikolons im String selbst werden durch einen Unterstrich ersetzt.
                        strValue = strValue.Trim(); //Vor und nachteilige Leerzeichen werden entfernt
                        sw.Write(strValue);
                        sw.Write(";");
                    }
                    sw.WriteLine();
                }
                sw.Close();
                sw.Dispose();
                fResult.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                if (sw != null)
                    sw.Dispose();
                fResult.ErrMsg = "Fehler beim Schreiben der Datei " + strFilePath + ex.Message;
                fResult.OpSucceeded = false;
            }
            return fResult;
        }

        /// <summary>
        /// Methode, die die komplette DataTable exportiert und die Spaltennamen einfügt, ausgenommen der Spalten, die in dem strColumnNamesNoExport[]-Array angegeben sind.
        /// </summary>
        /// <param name="dtData">DataTable, deren Inhalt extrahiert werden soll.</param>
        /// <param name="strFilePath">Dateipfad, in den die CSV-Datei exportiert werden soll.</param>
        /// <param name="strColumnNamesNoExport">String[]-Array, welches die Namen der Spalten enthält, die nicht exportiert werden sollen.</param>
        /// <returns>Result object, der besagt, ob die Datei geschrieben werden konnte oder nicht.</returns>
        public static Result ExportDataWithColumnNames(DataTable dtData, string strFilePath, string[] strColumnNamesNoExport)
        {
            Result fResult = new Result(false, string.Empty);
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(strFilePath);
                //Spaltennamen einfügen
                foreach (DataColumn dc in dtData.Columns)
                {
                    // Uses the same exclusion test as the data rows below, so header cells and
                    // value cells stay aligned column for column.
                    if (!strColumnNamesNoExport.Contains(dc.ColumnName))
                    {
                        string strValue = dc.ColumnName;
                        strValue = strValue.Replace(";", "_");
                        strValue = strValue.Trim();
                        sw.Write(strValue);
                        sw.Write(";");
                    }
                }
                sw.WriteLine();

                foreach (DataRow dr in dtData.Rows)
                {
                    for (int j = 0; j < dr.ItemArray.Count(); j++)
                    {
                        if (!strColumnNamesNoExport.Contains(dtData.Columns[j].ColumnName))
                        {
                            string strValue = Convert.ToString(dr[j]);
                            strValue = strValue.Replace(";", "_");  //Semikolons im String selbst werden durch einen Unterstrich ersetzt.
                            strValue = strValue.Trim();             //Vor und nachteilige Leerzeichen werden entfernt
                            sw.Write(strValue);
                            sw.Write(";");
                        }
                    }
                    sw.WriteLine();
                }
                sw.Close();
                sw.Dispose();
                fResult.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                if (sw != null)
                    sw.Dispose();
                fResult.ErrMsg = "Fehler beim Schreiben der Datei " + strFilePath + ex.Message;
                fResult.OpSucceeded = false;
            }
            return fResult;
        }
    }
}
