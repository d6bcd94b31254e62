/*
 * Reads up to three optional arguments (the subtitle folder, the input template and the output
 * file) and falls back to the defaults for any missing ones. It then runs the conversion, reports
 * file and folder errors on the console, and waits for a key before it exits.
 */
using System;

namespace subtitle_convert
{
	class MainClass
	{
		public static void Main (string[] args)
		{
			Console.WriteLine("変換開始...");
			string subtitles_dir = "subtitles";
            string input_template_filename = "jpreplacer.sc.tpl";
			string output_template_filename = "jpreplacer.sc";
            try {
                // Arguments fill the positions in order, and any beyond three are ignored. For
                // example, two arguments set the folder and the input template and keep the
                // default output name.
                if (args.Length >= 3) {
                    subtitles_dir = args[0];
                    input_template_filename = args[1];
                    output_template_filename = args[2];
                }else if (args.Length == 2) {
                    subtitles_dir = args[0];
                    input_template_filename = args[1];
                }else if (args.Length == 1) {
                    subtitles_dir = args[0];
                }
                SubtitleConvert conv = new SubtitleConvert();
                conv.execute(input_template_filename, output_template_filename,subtitles_dir);
            }catch(System.IO.FileNotFoundException e){
                Console.WriteLine("ファイル " + e.FileName + " が開けません.");
            }catch(System.IO.DirectoryNotFoundException){
                Console.WriteLine("字幕フォルダが開けません.");
            }catch(Exception e){
                Console.WriteLine("不明なエラー");
                Console.WriteLine(e.StackTrace);
            }
            Console.WriteLine("終了.\nエンターキーを押してください.");
            // Blocks until a key is pressed, so the console window stays open to show the
            // messages.
            Console.Read();
		}
	}
}
