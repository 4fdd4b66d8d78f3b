namespace ObleZa.SilentHunter5 {
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Reads the game's cfg files. The comment marker and the rest of its line are ignored, each
	/// line is trimmed, and blank lines count for nothing.
	/// </summary>
	public static class RALSADEXFileUtils {
		/// <summary>
		/// Reads on from where the reader stands. True when a line equals header, the reader then
		/// standing after it; false at the end of the file.
		/// </summary>
		public static bool FindHeaderRecursive(StreamReader sr, string header, string comment) {
			string						line;

			while ((line = sr.ReadLine()) != null) {
				if (cleanline(line, comment) == header) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The lines from where the reader stands up to, not including, the line equal to
		/// endheader. An empty endheader ends at the next line that starts with '[', or the end of
		/// the file.
		/// </summary>
		public static List<string> GetHeaderContents(StreamReader sr, string endheader, string comment) {
			List<string>				contents = new List<string>();
			string						line;

			while ((line = sr.ReadLine()) != null) {
				line = cleanline(line, comment);
				if (line == "") {
					continue;
				}
				if (line == endheader || (endheader == "" && line.StartsWith("["))) {
					break;
				}
				contents.Add(line);
			}
			return contents;
		}

		/// <summary>
		/// The value after the first '=' of the first line whose key is entry, or null when no
		/// line has that key.
		/// </summary>
		public static string FindEntryInFile(string filename, string entry, bool trimvalue, string comment) {
			using (StreamReader sr = new StreamReader(filename, Encoding.Default)) {
				string					line;

				while ((line = sr.ReadLine()) != null) {
					line = cleanline(line, comment);
					int					equals = line.IndexOf('=');
					if (equals >= 0 && line.Substring(0, equals).Trim() == entry) {
						string			value = line.Substring(equals + 1);
						return trimvalue ? value.Trim() : value;
					}
				}
			}
			return null;
		}

		private static string cleanline(string line, string comment) {
			int							commentindex = line.IndexOf(comment);

			if (commentindex >= 0) {
				line = line.Substring(0, commentindex);
			}
			return line.Trim();
		}
	}
}
