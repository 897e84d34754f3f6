/*
 * String helpers. split breaks text on a separator, with optional trimming, dropping of empty
 * tokens and backslash escapes; escape decodes those escapes; replace fills placeholders;
 * formatString pads by UTF-8 byte count. The loadStringArray methods read a stream as UTF-8 and
 * split it into lines.
 */
using System;
using System.Text;
using System.Collections.Generic;
using mySystem.io;

namespace mySystem.util {
internal class StringUtil
{
	private StringUtil()
	{
	}
	
	public static string replace(string value, string args) {
		// Arguments are separated by tabs. After translation, argument i replaces every "<i>".
		string[] strs = split(args, "\t", false, false, false);
		for (int i = 0;i < strs.Length;++ i) {
			value = replace(value, "<" + i + ">", Language.translateText(strs[i], false));
		}
		return value;
	}
	
	public static string replace(string value, string oldStr, string newStr)
	{
		// Each pass searches from the start of the string again, so oldStr must not be empty and
		// newStr must not contain oldStr.
		for (;;) {
			int index = value.IndexOf(oldStr, StringComparison.Ordinal);
			if (index == -1) {
				break;
			}
			value = value.Substring(0, index) + newStr + value.Substring(index + oldStr.Length);
		}
		return value;
	}
	
	public static string[] split(string value, string sep)
	{
		return split(value, sep, true, false, false);
	}
	
	public static string[] split(string value, string sep, bool zeroSkip) {
		return split(value, sep, true, zeroSkip, false);
	}

	public static string[] split(string text, string sep, bool trim, bool excludeZeroLength, bool escapes) {
		// Null or empty text gives an empty array. A trailing separator adds an empty last token,
		// so "a,,b," gives a, "", b, "" unless empty tokens are excluded.
		if (text == null || text.Length == 0) return new string[0];
		List<object> temp = new List<object>();
		int pos = 0;
		string token = string.Empty;
		for (;;) {
			int pos2 = text.IndexOf(sep, pos);
			if (pos2 == -1) {
				token += text.Substring(pos);
			} else {
				if (escapes) {
					bool status = true;
					// An odd run of backslashes before the separator escapes it. The last
					// backslash is dropped, the separator stays in the token and scanning
					// continues, so "a\,b" gives the single token "a,b".
					for (int i = pos2 - 1; i >= pos; --i) {
						if (text[i] == '\\') {
							status = !status;
						} else {
							break;
						}
					}
					if (status == false) {
						token += text.Substring(pos, pos2 - 1 - pos) + sep;
						pos = pos2 + sep.Length;
						continue;
					}
				}
				token += text.Substring(pos, pos2 - pos);
				pos = pos2 + sep.Length;
			}

			if (escapes) {
				token = escape(token);
			}
			if (trim) {
				token = token.Trim();
			}
			if ((excludeZeroLength == false) || token.Length > 0) {
				temp.Add(token);
			}
			token = string.Empty;
			if (pos2 == -1) break;
		}
		
		string[] ret = new string[temp.Count];
		for (int i = 0; i < ret.Length; ++ i) {
			ret[i] = (string) temp[i];
		}
		return ret;
	}	
	
	public static string escape(string text) {
		StringBuilder output = new StringBuilder();
		int pos = 0;
		while (pos < text.Length) {
			int pos2 = text.IndexOf('\\', pos);
			if (pos2 == -1) {
				output.Append(text.Substring(pos));
				break;
			}
			output.Append(text.Substring(pos, pos2 - pos));
			// Only \\, \t and \n are decoded. Any other escaped character is dropped along with
			// its backslash, and so is a lone backslash at the end.
			if (pos2 + 1 < text.Length) {
				char p = text[pos2 + 1];
				if (p == '\\') {
					output.Append('\\');
				} else if (p == 't') {
					output.Append('\t');
				} else if (p == 'n') {
					output.Append('\n');
				}
			}
			pos = pos2 + 2;
		}
		return output.ToString();
	}
	
	public static string formatString(string value, int len) {
		return formatString(value, len, ' ', false);
	}
	
	public static string formatString(string value, int len, char padding) {
		return formatString(value, len, padding, false);
	}
	
	public static string formatString(string value, int len, char padding, bool left)
	{
		string ret = string.Empty;
		int x = System.Text.Encoding.UTF8.GetBytes(padding + string.Empty).Length;
		// Lengths are counted in UTF-8 bytes, and padding is added in steps of its own byte size,
		// so "ab" padded to 5 with spaces gets three spaces. A value that is already longer comes
		// back unchanged. With left set, the padding goes after the value.
		int diff = len - System.Text.Encoding.UTF8.GetBytes(value).Length;
		for (int p = 0; p < diff; p += x) {
			ret += padding;
		}
		if (left) {
			return value + ret;
		}
		return ret + value;
	}
	
	public static string[] loadStringArray(JarInflater jar, string fileName, bool zeroSkip)
	{
		InputStream input = null;
		try {
			input = jar.getInputStream(fileName);
			// Returns null if the entry is missing; the finally block still closes any stream that
			// was opened.
			if (input == null) return null;

			return StringUtil.loadStringArray(input, zeroSkip);
		} finally {
			if (input != null) {
				input.close();
			}
			input = null;
		}
	}
	
	public static string[] loadStringArray(InputStream input)
	{
		return loadStringArray(input, false);
	}
	
	public static string[] loadStringArray(InputStream input, bool zeroSkip)
	{
		byte[] bytes = StreamUtil.read(input);
		string text = System.Text.Encoding.UTF8.GetString(bytes);
		// Lines are not trimmed, so a carriage return before each newline stays at the end of its
		// line.
		return split(text, "\n", false, zeroSkip, false);
	}

	public static string getString(byte[] bytes) {
		return System.Text.Encoding.UTF8.GetString(bytes);
	}
}
}//namespace mySystem.util
