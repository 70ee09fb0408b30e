/*
 * Holds a pattern string in a file rather than in memory, with its character count kept in
 * m_Length. Write overwrites the file and Append adds to it. SubString, Replace and ToString each
 * read the whole file back. Dispose deletes the file and resets the length.
 */
using System.IO;

namespace TelbeRen.ValiFrame.Base
{
  public class VFPatternBlockChunk : System.IDisposable
  {
    public string FileName
    {
      get { return m_FileName; }
    }
    public int Length
    {
      get { return m_Length; }
    }

    public VFPatternBlockChunk(string fileName)
    {
      m_FileName = fileName;
      m_Length = 0;
    }

    public void Write(string pattern)
    {
      using(StreamWriter writer = new StreamWriter(m_FileName))
      { writer.Write(pattern); }

      // Length counts characters, not bytes: writing "ABC" and then appending "DE" gives 5.
      m_Length = pattern.Length;
    }

    public void Append(string pattern)
    {
      using(StreamWriter writer = new StreamWriter(m_FileName, true))
      { writer.Write(pattern); }

      m_Length += pattern.Length;
    }

    public string SubString(int index, int length)
    {
      string pattern = ToString();

      return pattern.Substring(index, length);
    }

    public void Replace(string oldValue, string newValue)
    {
      string pattern = ToString();

      pattern = pattern.Replace(oldValue, newValue);

      // Writing through Write also resets Length to the length of the replaced text.
      Write(pattern);
    }

    public override string ToString()
    {
      string pattern = string.Empty;

      using(var reader = new StreamReader(m_FileName))
      { pattern = reader.ReadToEnd(); }

      return pattern;
    }

    public void Dispose()
    {
      m_Length = 0;
      // File.Delete does not throw if the file is already gone.
      File.Delete(m_FileName);
    }

    private int    m_Length;
    private string m_FileName;
  }
}
