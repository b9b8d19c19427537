/*
 * Entry point: runs MainForm as the application's message loop.
 */
using System;
using System.Windows.Forms;

namespace BrabeLix
{
	public class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}
	}
}
