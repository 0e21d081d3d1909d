/*
 * The instance members of IniFile, for callers that take the INI access as a service.
 */
using System.Collections.Specialized;

namespace De.Torderel.CPWS.Framework.Utils
{
  public interface IIniFile
  {
    Result WriteStringValue(string strSection, string strKey, string strValue, string strFilePath);
    Result WriteSection(string strSection, StringCollection sbItems, string strFilePath);
    string ReadStringValue(string strSection, string strKey, string strFilePath);
    int ReadIntValue(string strSection, string strKey, string strFilePath);
    StringCollection ReadSection(string strSection, string strFilePath);
    StringCollection ReadSectionNames(string strFilePath);
  }
}
