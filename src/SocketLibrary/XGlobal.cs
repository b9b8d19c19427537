using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SocketLibrary
{
	/// <summary>
	/// Helpers shared by the program's forms.
	/// </summary>
	public class XGlobal
	{
		/// <summary>
		/// The program's main window; owns the log viewer when set.
		/// </summary>
		public static Form mainForm = null;

		/// <summary>
		/// Gives the image to the control and to every control inside it.
		/// </summary>
		public static void SetAllBackground(Control ctrl,Image image)
		{
			ctrl.BackgroundImage = image;
			foreach(Control child in ctrl.Controls)
			{
				SetAllBackground(child,image);
			}
		}

		/// <summary>
		/// The folder path ending in exactly one directory separator.
		/// </summary>
		public static string IncludeTrailingBackslash(string path)
		{
			return path.TrimEnd(Path.DirectorySeparatorChar,Path.AltDirectorySeparatorChar)+Path.DirectorySeparatorChar;
		}
	}
}
