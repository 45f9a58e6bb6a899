/*
 * Decodes bytes as UTF-8, ucs-2, big-endian Unicode and then ASCII, and returns the first decoding
 * that contains the expected text, or null if none does.
 */
using System;
using System.Text;

public static class Encoder
{
  public static string ConvertByteArrayToString(byte[] data, string contains)
  {
    string result = null;

    result = Encoding.UTF8.GetString(data);
    if (result.Contains(contains))
      return result;

    result = Encoding.GetEncoding("ucs-2").GetString(data);
    if (result.Contains(contains))
      return result;

    result = Encoding.BigEndianUnicode.GetString(data);
    if (result.Contains(contains))
      return result;

    result = Encoding.ASCII.GetString(data);
    if (result.Contains(contains))
      return result;


    return null;
  }
}
