/*
 * Builds a script file from a template and a folder of subtitle text files, then starts swfc on
 * it. execute splits the template at a marker and fills placeholders in the first part with INI
 * values. It writes that part, then one push statement per subtitle line, then the second part,
 * and starts the compiler only after the file is closed.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Diagnostics;

namespace subtitle_convert
{
	public class SubtitleConvert
	{
		public string swfc_filename = "swfc.exe";
		/// <summary>
		/// Regex pattern passed to Regex.Split in execute. The template must contain this marker,
		/// or reading index 1 there throws.
		/// </summary>
		public string template_splitter = "\\/\\/\\%\\%transtext\\%\\%";
		/// <summary>
		/// %%TEXT%% is replaced by the escaped line, which ends up inside a double-quoted string
		/// literal.
		/// </summary>
		public string push_jp_text_template = "\t\tjp_text.push(\"%%TEXT%%\");";
		public string push_en_text_template = "\t\ten_text.push(\"%%TEXT%%\");";
		public SubtitleConvert()
		{
		}
		
		public string loadTemplate(string template_filename){
			StreamReader sr = new StreamReader(template_filename, Encoding.GetEncoding("UTF-8"));
			string template_text = sr.ReadToEnd();
			sr.Close();
			return template_text;
		}
		
		public void convertSubtitle(StreamWriter writer, string subtitle_filename){
			StreamReader sr = new StreamReader(subtitle_filename, Encoding.GetEncoding("UTF-8"));
			
			string line = "";
			int line_count = 1; //1行目は英語なので、行番号が奇数の場合は英文、偶数の場合は和文として生成。
			while((line = sr.ReadLine()) != null){
				// Example: a file with four lines yields en, jp, en, jp pushes. The count restarts
				// at 1 for each file.
				if(line_count % 2 == 1){
					this.writeEnSubtitle(writer, line);
				}else{
					this.writeJpSubtitle(writer, line);
				}
				line_count++;
			}
			sr.Close();
		}
		
		public void writeEnSubtitle(StreamWriter writer, string en_text){
			writer.WriteLine(this.push_en_text_template.Replace("%%TEXT%%", this.escapeSpecialChars(en_text)));
		}
		public void writeJpSubtitle(StreamWriter writer, string jp_text){
			writer.WriteLine(this.push_jp_text_template.Replace("%%TEXT%%", this.escapeSpecialChars(jp_text)));
		}
		
		public string escapeSpecialChars(string src_text){
			string escaped_text = src_text;
			// Double quotes become \" so the text does not end the quoted literal early, e.g. say
			// "hi" becomes say \"hi\".
			escaped_text = escaped_text.Replace("\"", "\\\"");
			return escaped_text;
		}
		
		public string readIni(string key_name, string default_value){
			Assembly cur_assm = Assembly.GetExecutingAssembly();
			StringBuilder value_buffer = new StringBuilder(1024);
			// Reads the key from section subtitle_convert of subtitle_convert.ini next to the
			// executable. default_value is used when the key or file is absent, and values are
			// limited to the 1024-character buffer.
			INIHandler.GetPrivateProfileString("subtitle_convert", key_name, default_value, value_buffer, (uint)value_buffer.Capacity, Path.GetDirectoryName(cur_assm.Location) + "\\subtitle_convert.ini");
			return value_buffer.ToString();
		}
		
		public void execute(string template_filename, string output_filename, string subtitle_dir){
			string[] splitted_template_text = Regex.Split(this.loadTemplate(template_filename), this.template_splitter);
			using StreamWriter writer = new StreamWriter(output_filename);
			
			// Placeholders are replaced only in the part before the marker.
			splitted_template_text[0] = splitted_template_text[0].Replace("%%flash_fps%%", readIni("flash_fps","24.0"));
            splitted_template_text[0] = splitted_template_text[0].Replace("%%match_tekitou%%", readIni("match_tekitou", "true"));
            splitted_template_text[0] = splitted_template_text[0].Replace("%%update_subtitle_frames%%", readIni("update_subtitle_frames", "true"));

			writer.WriteLine(splitted_template_text[0]);
			
			DirectoryInfo dir_info = new DirectoryInfo(subtitle_dir);
			// Every file whose extension is .txt in any letter case is appended, in the order
			// GetFiles returns them.
			foreach (FileInfo file_info in dir_info.GetFiles()){
				if(file_info.Extension.ToUpper() == ".TXT"){
					Console.WriteLine(file_info.FullName);
					this.convertSubtitle(writer, file_info.FullName);
				}
			}
			
			writer.WriteLine(splitted_template_text[1]);
			// Closing here flushes the file before swfc reads it.
			writer.Close();
			
			this.compile(output_filename);
		}
		
		private void compile(string sc_filename){
			System.Diagnostics.Process proc = new System.Diagnostics.Process();
			proc.StartInfo.FileName=this.swfc_filename; //実行するファイル
			proc.StartInfo.Arguments="\"" + sc_filename + "\"";   //コマンドライン引数
			// Start does not wait, so swfc may still be running after execute returns.
			proc.Start();
		}
	}
}
