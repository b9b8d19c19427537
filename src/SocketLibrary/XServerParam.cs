using System;
using System.IO;

namespace SocketLibrary
{
	/// <summary>
	/// The program's settings for the event log.
	/// </summary>
	public class XServerParam
	{
		//日志文件夹，默认为程序旁的 Log
		public static string LogDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"Log");
		//日志保留的天数，过期的日志自动删除
		public static int nLogDeleteIntervalDays = 30;
	}
}
