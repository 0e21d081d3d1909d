/*
 * Cuts a string into consecutive pieces from a moving position, either up to the next separator
 * character or by a fixed length, while Remaining tells how many characters lie past the position.
 */
using System;

namespace De.Torderel.CPWS.Framework.Utils
{
  public class Chunking
  {
    /// <summary>
    /// Returns the number of remaining characters after current chunking position.
    /// </summary>
    public int Remaining
    {
      get { return _str.Length - _pos; }
    }

    int _pos = 0;
    string _str = null;

    /// <summary>
    /// Chunking constructor.
    /// </summary>
    /// <param name="str">String to chunk.</param>
    /// <param name="pos">Starting position. E.g. 0 starts at the beginning of the string.</param>
    public Chunking(string str, int pos)
    {
      _pos = pos;
      _str = str;
    }

    /// <summary>
    /// Returns the portion of the string that lies between the current position and
    /// the next occurance of the seperator char.
    /// </summary>
    /// <param name="sep">Char to seperate chunks.</param>
    /// <returns>String.</returns>
    public string Get(char sep)
    {
      // For abc;de from position 0, the separator is found at 3, abc is returned and the position
      // moves to 4, past the separator.
      int sepPos = _str.IndexOf(sep, _pos);
      int start = _pos;

      if (sepPos < 0)
      {
        _pos = _str.Length;
        return _str.Substring(start);
      }


      int len = sepPos - start;
      _pos = sepPos + 1;
      return _str.Substring(start, len);
    }

    /// <summary>
    /// Returns the next len characters from start pos. Returns null if there are no more chars to read. 
    /// Returns less than len chars at the end. Advances pos by len.
    /// </summary>
    /// <param name="len">Number of chars to read.</param>
    /// <returns>String or Null.</returns>
    public string Get(int len)
    {
      if (_str == null)
        return null;
      if (_pos >= _str.Length)
        return null;
      int nextLen = len;

      // At the end the length is clipped: for abcdef at position 4, a call with len 5 returns ef
      // and moves to 6, and the next call returns null.
      if (nextLen > _str.Length - _pos)
        nextLen = _str.Length - _pos;

      int start = _pos;
      _pos += nextLen;
      return _str.Substring(start, nextLen);
    }
  }
}
