/*
 * Reads and writes Windows INI settings files through the kernel32 private-profile functions. Each
 * instance method only forwards to a matching static method, so callers can use the IIniFile
 * interface or the static helpers directly. No state is kept between calls, and every call names
 * the file path itself. Writes report failure through a Result and a log entry instead of
 * throwing, while reads signal absence through null, -1 or an empty collection. Section data
 * crosses the native boundary as byte blocks of zero-terminated strings that the code builds or
 * splits itself.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Specialized;
using System.ComponentModel;
using System;
namespace De.Torderel.CPWS.Framework.Utils
{
  /// <summary>
  /// Summary description for IniFile.
  /// </summary>
  public class IniFile : IIniFile
  {
    /// <summary>
    /// With SetLastError set, the native error code stays available to Marshal.GetLastWin32Error,
    /// which the write methods turn into a Win32Exception when the call returns false.
    /// </summary>
    [DllImport("kernel32", SetLastError = true)]
    private static extern bool WritePrivateProfileString(
        string strSection,
        string strKey,
        string strValue,
        string strFilePath);
    [DllImport("kernel32", SetLastError = true)]
    private static extern bool WritePrivateProfileSection(string strSection, byte[] byValue, string strFilePath);
    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(string strSection, string strKey, string strDefault,
                  StringBuilder strReturnedValue, int nSize, string strFilePath);
    [DllImport("kernel32")]
    private static extern int GetPrivateProfileInt(string strSection, string strKey, int nDefault, string strFilePath);
    [DllImport("kernel32")]
    private static extern int GetPrivateProfileSection(string strSection, byte[] byReturnedValue, int nSize, string strFilePath);
    [DllImport("kernel32")]
    private static extern int GetPrivateProfileSectionNames(byte[] byReturnedValue, int nSize, string strFilePath);

    /// <summary>
    /// Schreibt einen value in den Inifile unter section mit dem key
    /// </summary>
    public Result WriteStringValue(string strSection, string strKey, string strValue, string strFilePath)
    {
      return WriteIniStringValue(strSection, strKey, strValue, strFilePath);
    }

    public static Result WriteIniStringValue(string strSection, string strKey, string strValue, string strFilePath)
    {
      Result res = new Result(true, string.Empty);
      // The Win32Exception thrown on a false return is caught right below, so a failed native call
      // and any other exception take the same path: the error is logged and a Result with
      // OpSucceeded false and the method-prefixed message is returned.
      try
      {
        if (!WritePrivateProfileString(strSection, strKey, strValue, strFilePath))
          throw new Win32Exception(Marshal.GetLastWin32Error());
      }
      catch (Exception e)
      {
        LoggingService.Log(LogLevelEnum.Error, "IniFile WriteIniStringValue: " + e.Message);
        res.OpSucceeded = false;
        res.ErrMsg = "WriteIniStringValue: " + e.Message;
      }
      return res;
    }

    /// <summary>
    /// Schreibt die Section mit den übergebenen Values
    /// </summary>
    public Result WriteSection(string strSection, StringCollection sbItems, string strFilePath)
    {
      return WriteIniSection(strSection, sbItems, strFilePath);
    }

    public static Result WriteIniSection(string strSection, StringCollection sbItems, string strFilePath)
    {
      Result res = new Result(true, string.Empty);
      try
      {
        // The block holds every item followed by a zero byte, plus one more zero that ends the
        // list; for items a=1 and b=2 it becomes a=1\0b=2\0\0, with nOffset at 8 when the
        // final zero is written.
        byte[] byValue = new byte[32768];
        int nOffset = 0;
        foreach (string strValue in sbItems)
        {
          ASCIIEncoding.ASCII.GetBytes(strValue, 0, strValue.Length, byValue, nOffset);

          // Advancing by the string length works because ASCII writes one byte per character.
          nOffset += strValue.Length;
          byValue[nOffset] = 0;
          nOffset++;
        }
        // With an empty collection only this zero at index 0 is written, so the section is given
        // an empty list.
        byValue[nOffset] = 0;

        if (!WritePrivateProfileSection(strSection, byValue, strFilePath))
          throw new Win32Exception(Marshal.GetLastWin32Error());
      }
      catch (Exception e)
      {
        LoggingService.Log(LogLevelEnum.Error, "IniFile WriteIniSection: " + e.Message);
        res.ErrMsg = "WriteIniSection: " + e.Message;
        res.OpSucceeded = false;
      }
      return res;
    }

    /// <summary>
    /// Gibt den string für den key unter der section zurück
    /// </summary>
    public string ReadStringValue(string strSection, string strKey, string strFilePath)
    {
      return ReadIniStringValue(strSection, strKey, strFilePath);
    }

    public static string ReadIniStringValue(string strSection, string strKey, string strFilePath)
    {
      // The native call returns the number of characters copied into the 256-character buffer. A
      // count of zero becomes null, whether the key is missing or its value is empty, because the
      // default passed is the empty string.
      StringBuilder sbReturnedValue = new StringBuilder(256);
      if (GetPrivateProfileString(strSection, strKey, "", sbReturnedValue, sbReturnedValue.Capacity, strFilePath) != 0)
        return sbReturnedValue.ToString();
      return null;
    }

    /// <summary>
    /// Gibt den int für den angegebenen key unter der section
    /// </summary>
    public int ReadIntValue(string strSection, string strKey, string strFilePath)
    {
      return ReadIniIntValue(strSection, strKey, strFilePath);
    }

    public static int ReadIniIntValue(string strSection, string strKey, string strFilePath)
    {
      // GetPrivateProfileInt returns this default when the key is not found, so -1 is the
      // missing-value marker for callers.
      int nDefault = -1;
      return GetPrivateProfileInt(strSection, strKey, nDefault, strFilePath);
    }

    /// <summary>
    /// Gibt alle keys und values einer section als StringsCollection zurück
    /// </summary>
    public StringCollection ReadSection(string strSection, string strFilePath)
    {
      return ReadIniSection(strSection, strFilePath);
    }

    public static StringCollection ReadIniSection(string strSection, string strFilePath)
    {
      StringCollection StrCol = new StringCollection();
      byte[] byReturnedValue = new byte[32768];
      int nReturnedLength = 0;
      // The size passed is the array's upper bound, 32767, which is one less than its length.
      nReturnedLength = GetPrivateProfileSection(strSection, byReturnedValue, byReturnedValue.GetUpperBound(0), strFilePath);
      if (nReturnedLength > 0)
      {
        StringBuilder tmpStr = new StringBuilder();
        // The block is split on zero bytes, and each byte becomes one character. Runs of zeros
        // produce no empty entries, so a=1\0b=2\0 yields the two strings a=1 and b=2.
        for (int i = 0; i < nReturnedLength; i++)
        {
          if (byReturnedValue[i] != 0)
          {
            tmpStr.Append((char)byReturnedValue[i]);
          }
          else
          {
            if (tmpStr.Length > 0)
            {
              StrCol.Add(tmpStr.ToString());
              tmpStr = new StringBuilder();
            }
          }
        }
      }

      return StrCol;
    }

    /// <summary>
    /// Gibt alle Sections der zu lesenden Datei als StringsCollection zurück
    /// </summary>
    public StringCollection ReadSectionNames(string strFilePath)
    {
      return ReadIniSectionNames(strFilePath);
    }

    /// <summary>
    /// Splits the block of section names the same way ReadIniSection splits key=value entries, so a
    /// returned length of zero gives an empty collection.
    /// </summary>
    public StringCollection ReadIniSectionNames(string strFilePath)
    {
      StringCollection StrCol = new StringCollection();
      byte[] byReturnedValue = new byte[32768];
      int nReturnedLength = 0;
      nReturnedLength = GetPrivateProfileSectionNames(byReturnedValue, byReturnedValue.GetUpperBound(0), strFilePath);
      if (nReturnedLength > 0)
      {
        StringBuilder tmpStr = new StringBuilder();
        for (int i = 0; i < nReturnedLength; i++)
        {
          if (byReturnedValue[i] != 0)
          {
            tmpStr.Append((char)byReturnedValue[i]);
          }
          else
          {
            if (tmpStr.Length > 0)
            {
              StrCol.Add(tmpStr.ToString());
              tmpStr = new StringBuilder();
            }
          }
        }
      }

      return StrCol;
    }
  }
}
