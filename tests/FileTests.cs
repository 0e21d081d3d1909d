// Jobs F1 to F3: CSVExport, CsvParser and Chunking as a program calls them.
using System;
using System.Data;
using System.IO;
using Xunit;

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    public class FileTests
    {
        static readonly string NL = Environment.NewLine;

        /// <summary>
        /// The second column's name holds a semicolon and a trailing space, and its value has
        /// surrounding spaces and a semicolon; the DBNull cell tests empty output.
        /// </summary>
        static DataTable Rows()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("A", typeof(int));
            dt.Columns.Add("B;x ", typeof(string));
            dt.Columns.Add("C", typeof(string));
            dt.Rows.Add(1, " a;b ", DBNull.Value);
            dt.Rows.Add(2, "x", "y");
            return dt;
        }

        [Fact]
        public void ExportDataWritesTrimmedCellsWithSemicolonsReplaced()
        {
            using (TestHost host = new TestHost())
            {
                string file = Path.Combine(host.Root, "out.csv");
                Assert.True(CSVExport.ExportData(Rows(), file).OpSucceeded);
                // Cells are trimmed, semicolons become underscores, DBNull becomes empty, and
                // every field, the last one included, ends with a semicolon.
                Assert.Equal("1;a_b;;" + NL + "2;x;y;" + NL, File.ReadAllText(file));

                // The list names columns to leave out, matched by their exact name including the
                // trailing space.
                Assert.True(CSVExport.ExportData(Rows(), file, new[] { "B;x " }).OpSucceeded);
                Assert.Equal("1;;" + NL + "2;y;" + NL, File.ReadAllText(file));
            }
        }

        [Fact]
        public void ExportDataWithColumnNamesWritesTheHeaderFirst()
        {
            using (TestHost host = new TestHost())
            {
                string file = Path.Combine(host.Root, "out.csv");
                Assert.True(CSVExport.ExportDataWithColumnNames(Rows(), file).OpSucceeded);
                // The header names get the same trimming and semicolon replacement as the cells.
                Assert.Equal("A;B_x;C;" + NL + "1;a_b;;" + NL + "2;x;y;" + NL, File.ReadAllText(file));

                Assert.True(CSVExport.ExportDataWithColumnNames(Rows(), file, new[] { "A" }).OpSucceeded);
                Assert.Equal("B_x;C;" + NL + "a_b;;" + NL + "x;y;" + NL, File.ReadAllText(file));
            }
        }

        [Fact]
        public void ExportFailureComesBackInTheResult()
        {
            using (TestHost host = new TestHost())
            {
                // The folder fehlt does not exist, so writing fails and the failure comes back in
                // the Result with the file path in the message.
                string file = Path.Combine(host.Root, "fehlt", "out.csv");
                Result result = CSVExport.ExportDataWithColumnNames(Rows(), file, new[] { "A" });
                Assert.False(result.OpSucceeded);
                Assert.StartsWith("Fehler beim Schreiben der Datei " + file, result.ErrMsg);
            }
        }

        [Fact]
        public void SplitLineHonoursSeparatorsAndQuotes()
        {
            CsvParser parser = new CsvParser();
            Assert.Equal(new[] { "1", "a_b", "" }, parser.SplitLine("1;a_b;;"));
            // A quote drops what came before it, keeps separators and ends at any quote character.
            Assert.Equal(new[] { "x", "c;d", "y" }, parser.SplitLine("x;ab'c;d\"e;y"));
            Assert.Empty(parser.SplitLine(""));

            // Both comma and bar separate fields, and "#" quotes, so "#c|d#" stays one field.
            parser = new CsvParser(",|", "#");
            Assert.Equal(new[] { "a", "b", "c|d", "e" }, parser.SplitLine("a,b|#c|d#,e"));
        }

        [Fact]
        public void ChunkingCutsBySeparatorAndLength()
        {
            // Reading starts at offset 2, skipping "xx"; the string has 21 characters, and after
            // "Kopf;" is consumed 14 remain.
            Chunking chunks = new Chunking("xxKopf;20240131Ende;X", 2);
            Assert.Equal("Kopf", chunks.Get(';'));
            Assert.Equal(14, chunks.Remaining);
            // A number takes exactly that many characters, here the 8 digits.
            Assert.Equal("20240131", chunks.Get(8));
            Assert.Equal("Ende", chunks.Get(';'));
            // With no separator left, the rest of the text is returned.
            Assert.Equal("X", chunks.Get(';'));
            Assert.Equal(0, chunks.Remaining);
            // Once nothing remains, Get returns null.
            Assert.Null(chunks.Get(1));

            chunks = new Chunking("abcdef", 4);
            // Only "ef" is left after offset 4, so asking for 5 characters gives those 2.
            Assert.Equal("ef", chunks.Get(5));
            Assert.Equal(0, chunks.Remaining);
            Assert.Null(chunks.Get(5));
        }
    }
}
