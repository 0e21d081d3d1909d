// Job F4: IniFile over the kernel32 profile functions (stubs/kernel32, libkernel32.so on Linux).
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Xunit;

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    /// <summary>
    /// Tests IniFile's instance and static methods against a real INI file in a fresh temporary
    /// folder, which Dispose deletes with all its contents. Each test writes through IniFile and
    /// then checks what comes back: values, integers, whole sections, section names, the file's raw
    /// bytes, and the defaults returned for missing keys and sections. The last test points the
    /// writes at a folder that does not exist and checks the failed Result and its message.
    /// </summary>
    public sealed class IniFileTests : IDisposable
    {
        /// <summary>
        /// The Guid gives each test instance its own folder, since xUnit builds a new instance for
        /// every test.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "initest_" + Guid.NewGuid().ToString("N"));
        readonly string file;

        public IniFileTests()
        {
            Directory.CreateDirectory(dir);
            file = Path.Combine(dir, "Test.ini");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Joining with | lets a whole StringCollection be compared as one string, e.g.
        /// "Name=PDF|Kopien=2".
        /// </summary>
        static string Joined(StringCollection items)
        {
            return string.Join("|", items.Cast<string>());
        }

        [Fact]
        public void WritesAndReadsBackStringsIntsSectionsAndSectionNames()
        {
            IniFile ini = new IniFile();
            Assert.True(ini.WriteStringValue("Allgemein", "Name", "Meier", file).OpSucceeded);
            Assert.True(IniFile.WriteIniStringValue("Allgemein", "Anzahl", "42", file).OpSucceeded);
            Assert.True(ini.WriteSection("Drucker", new StringCollection { "Name=PDF", "Kopien=2" }, file).OpSucceeded);
            Assert.True(IniFile.WriteIniSection("Fenster", new StringCollection { "Breite=800" }, file).OpSucceeded);

            // Lowercase section and uppercase key still find the value, so lookups must ignore
            // case.
            Assert.Equal("Meier", ini.ReadStringValue("allgemein", "NAME", file));
            Assert.Equal("PDF", IniFile.ReadIniStringValue("Drucker", "Name", file));
            Assert.Equal(42, ini.ReadIntValue("Allgemein", "Anzahl", file));
            Assert.Equal(800, IniFile.ReadIniIntValue("Fenster", "Breite", file));
            // Entries come back as key=value lines in the order they were written.
            Assert.Equal("Name=PDF|Kopien=2", Joined(ini.ReadSection("Drucker", file)));
            Assert.Equal("Name=Meier|Anzahl=42", Joined(IniFile.ReadIniSection("Allgemein", file)));
            Assert.Equal("Allgemein|Drucker|Fenster", Joined(ini.ReadSectionNames(file)));
            Assert.Equal("Allgemein|Drucker|Fenster", Joined(ini.ReadIniSectionNames(file)));
        }

        [Fact]
        public void UmlautsAreKeptAsOneAnsiByteACharacter()
        {
            Assert.True(IniFile.WriteIniStringValue("Übersicht", "Ort", "Köln", file).OpSucceeded);
            Assert.Equal("Köln", IniFile.ReadIniStringValue("Übersicht", "Ort", file));
            Assert.Equal("Ort=Köln", Joined(IniFile.ReadIniSection("Übersicht", file)));
            Assert.Equal("Übersicht", Joined(new IniFile().ReadIniSectionNames(file)));
            // Casting each char to byte expects exactly one byte per character, umlauts included,
            // with CRLF line ends and nothing else in the file.
            Assert.Equal("[Übersicht]\r\nOrt=Köln\r\n".Select(c => (byte)c), File.ReadAllBytes(file));
        }

        [Fact]
        public void MissingKeysAndSectionsReadAsNullMinusOneAndEmpty()
        {
            IniFile ini = new IniFile();
            // The file does not exist yet, and reading its section names gives an empty collection
            // rather than an error.
            Assert.Empty(ini.ReadSectionNames(file));
            ini.WriteStringValue("Allgemein", "Name", "Meier", file);
            Assert.Null(ini.ReadStringValue("Allgemein", "Fehlt", file));
            // A missing key reads as -1 for integers, where the string read above gives null.
            Assert.Equal(-1, IniFile.ReadIniIntValue("Allgemein", "Fehlt", file));
            Assert.Empty(IniFile.ReadIniSection("Fehlt", file));
        }

        [Fact]
        public void AWriteThatFailsReturnsAFailedResultWithTheMessage()
        {
            // Windows answers a file in a missing folder with ERROR_PATH_NOT_FOUND.
            const int ErrorPathNotFound = 3;
            // The folder "fehlt" is never created, so the file cannot be opened for writing.
            string unwritable = Path.Combine(dir, "fehlt", "Test.ini");
            Result res = IniFile.WriteIniStringValue("Allgemein", "Name", "Meier", unwritable);
            // The expected message comes from the same Win32 code, so it follows the platform's
            // own wording; the Result puts the method name in front of it.
            string message = new Win32Exception(ErrorPathNotFound).Message;
            Assert.False(res.OpSucceeded);
            Assert.Equal("WriteIniStringValue: " + message, res.ErrMsg);
            res = new IniFile().WriteSection("Drucker", new StringCollection { "Name=PDF" }, unwritable);
            Assert.False(res.OpSucceeded);
            Assert.Equal("WriteIniSection: " + message, res.ErrMsg);
            Assert.False(File.Exists(unwritable));
        }
    }
}
