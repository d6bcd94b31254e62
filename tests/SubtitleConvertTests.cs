/*
 * Runs the converter end to end and through its parts, each test in a fresh temporary folder. The
 * tests cover Main's console report, the swfc launch, ini lookup and error messages. runMain swaps
 * the console writer and reader before calling Main and returns everything Main wrote.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using subtitle_convert;
using Xunit;

// One class, so that the Console and PATH of one test never meet another's.
public class SubtitleConvertTests
{
	/// <summary>
	/// xUnit builds a new instance per test, so each test gets its own folder, and the space in its
	/// name puts a space in every path built from it.
	/// </summary>
	string temp_dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sub conv " + Guid.NewGuid())).FullName;

	string runMain(params string[] args){
		StringWriter console_out = new StringWriter();
		// Console output is captured so each test can search Main's messages.
		Console.SetOut(console_out);
		// An empty reader makes any console read end at once instead of waiting for input.
		Console.SetIn(new StringReader(""));
		MainClass.Main(args);
		return console_out.ToString();
	}

	[Fact]
	public void mainConvertsTxtFilesWithTheShippedTemplateAndIni(){
		string subtitles_dir = Directory.CreateDirectory(Path.Combine(temp_dir, "subtitles")).FullName;
		// The upper-case extension shows .TXT files are picked up regardless of case, while the
		// .srt file must be skipped.
		File.WriteAllText(Path.Combine(subtitles_dir, "a.TXT"), "Say \"hi\"\nこんにちは\nBye\nさようなら\n");
		File.WriteAllText(Path.Combine(subtitles_dir, "skip.srt"), "not read\n");
		string template_filename = Path.Combine(AppContext.BaseDirectory, "jpreplacer.sc.tpl");
		string output_filename = Path.Combine(temp_dir, "out.sc");
		string console_text = runMain(subtitles_dir, template_filename, output_filename);
		string[] template_parts = File.ReadAllText(template_filename).Split("//%%transtext%%");
		// The expected text rebuilds the output: the placeholders filled as the ini sets them,
		// then one push line per subtitle line, alternating en and jp with quotes escaped.
		string expected = template_parts[0].Replace("%%flash_fps%%", "24.0").Replace("%%match_tekitou%%", "true").Replace("%%update_subtitle_frames%%", "true") + "\n"
			+ "\t\ten_text.push(\"Say \\\"hi\\\"\");\n\t\tjp_text.push(\"こんにちは\");\n\t\ten_text.push(\"Bye\");\n\t\tjp_text.push(\"さようなら\");\n"
			+ template_parts[1] + "\n";
		Assert.Equal(expected, File.ReadAllText(output_filename));
		Assert.Contains(Path.Combine(subtitles_dir, "a.TXT"), console_text);
		Assert.DoesNotContain("skip.srt", console_text);
		Assert.DoesNotContain("不明なエラー", console_text);
		Assert.Contains("終了.", console_text);
	}

	[Fact]
	public void executeStartsSwfcWithTheQuotedOutputPath(){
		string recorder = Path.Combine(temp_dir, "swfc");
		// The script writes its first argument to a temporary file and renames it, so the .arg
		// file appears only when complete.
		File.WriteAllText(recorder, "#!/bin/sh\necho \"$1\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.arg\"\n");
		File.SetUnixFileMode(recorder, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
		string template_filename = Path.Combine(temp_dir, "t.tpl");
		File.WriteAllText(template_filename, "a\n//%%transtext%%\nb\n");
		string output_filename = Path.Combine(temp_dir, "out.sc");
		SubtitleConvert conv = new SubtitleConvert();
		conv.swfc_filename = recorder;
		conv.execute(template_filename, output_filename, temp_dir);
		// Polls for up to ten seconds, as the launched process may finish after execute returns.
		for(int i = 0; i < 100 && !File.Exists(recorder + ".arg"); i++){
			Thread.Sleep(100);
		}
		// The whole path, space included, must reach the script as one argument.
		Assert.Equal(output_filename + "\n", File.ReadAllText(recorder + ".arg"));
	}

	[Fact]
	public void iniHandlerReadsTheKeyOfItsSectionOnly(){
		File.WriteAllText(Path.Combine(temp_dir, "s.ini"), "[other]\nflash_fps=1\n[Subtitle_Convert]\n FLASH_FPS = 30 \nlong=abcdef\n");
		string ini_filename = temp_dir + "\\s.ini";
		StringBuilder buffer = new StringBuilder();
		// "[other]" is skipped; " FLASH_FPS = 30 " matches regardless of case and trims to "30".
		INIHandler.GetPrivateProfileString("subtitle_convert", "flash_fps", "d", buffer, 1024, ini_filename);
		Assert.Equal("30", buffer.ToString());
		INIHandler.GetPrivateProfileString("subtitle_convert", "missing", "d", buffer, 1024, ini_filename);
		Assert.Equal("d", buffer.ToString());
		INIHandler.GetPrivateProfileString("subtitle_convert", "flash_fps", "d", buffer, 1024, temp_dir + "\\none.ini");
		Assert.Equal("d", buffer.ToString());
		// Size 4 keeps size-1, so 3 characters: "abc".
		INIHandler.GetPrivateProfileString("subtitle_convert", "long", "d", buffer, 4, ini_filename);
		Assert.Equal("abc", buffer.ToString());
	}

	[Fact]
	public void mainReportsAMissingTemplateAndAMissingSubtitleFolder(){
		string template_filename = Path.Combine(temp_dir, "none.tpl");
		Assert.Contains("ファイル " + template_filename + " が開けません.", runMain(temp_dir, template_filename));
		File.WriteAllText(template_filename, "a\n//%%transtext%%\nb\n");
		string output_filename = Path.Combine(temp_dir, "out.sc");
		Assert.Contains("字幕フォルダが開けません.", runMain(Path.Combine(temp_dir, "none"), template_filename, output_filename));
		// The output is closed after the failure, so it can be opened exclusively.
		File.Open(output_filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
	}
}
