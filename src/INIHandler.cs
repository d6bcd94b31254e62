using System;
using System.IO;
using System.Text;

namespace subtitle_convert
{
	/// <summary>
	/// Reads ini files in managed code, in place of kernel32's GetPrivateProfileString.
	/// </summary>
	public class INIHandler
	{
		/// <summary>
		/// Puts the value of key_name in [section] (names compared without regard to case), or
		/// default_value when the file, the section or the key is missing, into buffer, cut to
		/// size-1 characters. A backslash in ini_filename is taken as the folder separator.
		/// </summary>
		public static void GetPrivateProfileString(string section, string key_name, string default_value, StringBuilder buffer, uint size, string ini_filename){
			string value = default_value;
			string ini_path = ini_filename.Replace('\\', Path.DirectorySeparatorChar);
			string current_section = null;
			foreach (string line in File.Exists(ini_path) ? File.ReadAllLines(ini_path) : new string[0]){
				string trimmed_line = line.Trim();
				int equal_pos = trimmed_line.IndexOf('=');
				if(trimmed_line.StartsWith("[") && trimmed_line.EndsWith("]")){
					current_section = trimmed_line.Substring(1, trimmed_line.Length - 2).Trim();
				}else if(equal_pos > 0 && string.Equals(current_section, section, StringComparison.OrdinalIgnoreCase)
					&& string.Equals(trimmed_line.Substring(0, equal_pos).Trim(), key_name, StringComparison.OrdinalIgnoreCase)){
					value = trimmed_line.Substring(equal_pos + 1).Trim();
					break;
				}
			}
			buffer.Clear();
			buffer.Append(value.Length < size ? value : value.Substring(0, (int)size - 1));
		}
	}
}
