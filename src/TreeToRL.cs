/*
 * Consumes characters while they match the string and returns whether all of them matched, along
 * with the matched prefix.
 */
using System.IO;

public class TreeToRL {
  static bool Match(TextReader @in, string str, ref string @out) {
    @out = null;
    for (int i = 0; i < str.Length; ++i) {
      if ((ushort)@in.Peek() != str[i]) {
	@out = str.Substring(0, i);
	return false;
      }
      @in.Read();
    }
    @out = str;
    return true;
  }
}
