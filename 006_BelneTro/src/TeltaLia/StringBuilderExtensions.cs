/*
 * Formats a value and appends it to a StringBuilder as one command-line argument, quoting and
 * escaping it only when needed so that Windows argument parsing reads it back unchanged.
 */
using System;
using System.Text;
using System.Management;
using System.Management.Automation;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using Microsoft.Win32;
namespace TeltaLia
{
    static class StringBuilderExtensions
	{
		public static StringBuilder AppendArgumentForCLI(this StringBuilder sb, string format, params object[] values)
		{
			string s = (values.Length == 0) ? format : String.Format(format, values);
			
			// Empty strings and strings containing whitespace or quotes are wrapped in quotes;
			// anything else is appended as is.
			if (s.Length == 0 || s.IndexOfAny(new char[] { ' ', '\t', '\n', '\v', '"' }) != -1) 
			{
				sb.Append("\"");
				int i = 0;
				while (true) 
				{
					int num = 0;
					while (i < s.Length && s[i] == '\\') 
					{
						i++;
						num++;
					}
					if (i >= s.Length) 
					{
						// Trailing backslashes are doubled so they cannot escape the closing
						// quote, e.g. a b\ becomes "a b\\".
						sb.Append('\\', num * 2);
						break;
					}
					if (s[i] == '"') 
					{
						// Backslashes before a quote are doubled, plus one more to escape the
						// quote itself, e.g. \" becomes \\\".
						sb.Append('\\', num * 2 + 1);
						sb.Append(s[i]);
					}
					else 
					{
						sb.Append('\\', num);
						sb.Append(s[i]);
					}
					i++;
				}
				sb.Append('"');
			}
			else 
			{
				sb.Append(s);
			}
			return sb;
		}
	}
}
