/*
 * xUnit tests that drive Eventlog through its calls and check the hour-named XML files it writes,
 * the ELForm viewer it opens under XGlobal.mainForm, and the LogFileManage deletion dialog.
 * XServerParam and XGlobal are static, so every test resets them in the constructor and parallel
 * test runs are disabled for the assembly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using BrabeLix;
using SocketLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrabeLix.Tests
{
	public class EventlogTests : IDisposable
	{
		private readonly Eventlog log = new Eventlog();

		public EventlogTests()
		{
			// A fresh random folder per test, not created here, so the first WriteNewlog of a test
			// also meets a folder that does not exist yet.
			XServerParam.LogDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Log");
			XServerParam.nLogDeleteIntervalDays = 30;
			XGlobal.mainForm = new Form();
		}

		public void Dispose()
		{
			// Closes viewers opened during the test so they do not outlive the test's own Form.
			foreach (Form f in XGlobal.mainForm.OwnedForms) f.Close();
		}

		private static string FileOf(DateTime dt)
		{
			// Format yyyyMMddHH means every event of one clock hour shares a file, and a day spans
			// 24 files.
			return Path.Combine(XServerParam.LogDir, dt.ToString("yyyyMMddHH") + ".xml");
		}

		private static void Touch(params string[] files)
		{
			Directory.CreateDirectory(XServerParam.LogDir);
			// Empty files are enough because the purge and delete tests only check existence.
			foreach (string f in files) File.WriteAllText(f, "");
		}

		/// <summary>Sets or clears the immutable flag, which stops even root deleting the file.</summary>
		private static void Chattr(string flag, string file)
		{
			using (Process p = Process.Start("chattr", flag + " " + file)) p.WaitForExit();
		}

		private static T Find<T>(Form form, string name) where T : Control
		{
			// Single throws unless exactly one control of that name exists, nested controls
			// included.
			return (T)form.Controls.Find(name, true).Single();
		}

		private ELForm OpenViewer()
		{
			log.ReadLog();
			// Single also checks that ReadLog left exactly one owned form, not a stack of viewers.
			return (ELForm)XGlobal.mainForm.OwnedForms.Single();
		}

		private static string[] Column(ELForm viewer, int column)
		{
			// The tests read SubItems index 0 as the event time and 2 as the content.
			return viewer.lv.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();
		}

		[Fact]
		public void WriteNewlog_AppendsEventToTheHourFile()
		{
			Assert.True(log.WriteNewlog("登录", "用户 admin 登录"));
			Assert.True(log.WriteNewlog("退出", "用户 admin 退出"));

			XmlDocument doc = new XmlDocument();
			doc.Load(FileOf(DateTime.Now));
			Assert.Equal("SystemLog", doc.DocumentElement.Name);
			XmlNodeList events = doc.DocumentElement.SelectNodes("Event");
			Assert.Equal(2, events.Count);
			Assert.Equal(new[] { "Date", "operationType", "Content" },
				events[1].ChildNodes.Cast<XmlNode>().Select(n => n.Name));
			Assert.Equal("退出", events[1]["operationType"].InnerText);
			Assert.Equal("用户 admin 退出", events[1]["Content"].InnerText);
		}

		[Fact]
		public void WriteNewlog_ReturnsFalseWhenTheFileCannotBeWritten()
		{
			// A folder named like the hour file blocks writing it; the second case makes LogDir
			// itself a file, so nothing can be created inside it.
			Directory.CreateDirectory(FileOf(DateTime.Now));
			Assert.False(log.WriteNewlog("登录", "x"));

			string file = Path.Combine(XServerParam.LogDir, "file");
			File.WriteAllText(file, "");
			XServerParam.LogDir = file;
			Assert.False(log.WriteNewlog("登录", "x"));
		}

		[Fact]
		public void HourFirstEvent_PurgesXmlLogsStrictlyBeforeTheCutoffHour()
		{
			XServerParam.nLogDeleteIntervalDays = 2;
			// Worked case: with 2 days kept, the file one hour before the cutoff is removed, the
			// cutoff hour's own file stays, and a .txt a day older survives because only .xml
			// files are purged.
			DateTime cutoff = DateTime.Now.AddDays(-2);
			string older = FileOf(cutoff.AddHours(-1)), atCutoff = FileOf(cutoff);
			string notXml = Path.ChangeExtension(FileOf(cutoff.AddDays(-1)), ".txt");
			Touch(older, atCutoff, notXml);

			Assert.True(log.WriteNewlog("登录", "x"));

			Assert.False(File.Exists(older));
			Assert.True(File.Exists(atCutoff));
			Assert.True(File.Exists(notXml));

			// Later events of the same hour do not purge again.
			Touch(older);
			Assert.True(log.WriteNewlog("登录", "y"));
			Assert.True(File.Exists(older));
		}

		[Fact]
		public void ReadLog_OpensOneViewerOwnedByTheMainForm_ListingTheHour()
		{
			log.WriteNewlog("登录", "用户 admin 登录");
			// A second ReadLog call while one viewer is open must still leave a single owned form.
			log.ReadLog();
			ELForm viewer = OpenViewer();

			Assert.Equal(new[] { "用户 admin 登录" }, Column(viewer, 2));

			// Moving the picker reloads from that hour's file; an hour with no file empties the
			// list and shows the message.
			Find<DateTimePicker>(viewer, "dtp_sd").Value = DateTime.Now.AddHours(-1);
			Assert.Empty(viewer.lv.Items);
			Assert.Equal("没有这个日期的日志。", Find<StatusBar>(viewer, "Sb").Text);

			// A broken file shows the error, and the viewer does not keep it open.
			string broken = FileOf(DateTime.Now.AddHours(-2));
			File.WriteAllText(broken, "<SystemLog><Event>");
			Find<DateTimePicker>(viewer, "dtp_sd").Value = DateTime.Now.AddHours(-2);
			Assert.Contains("Event", Find<StatusBar>(viewer, "Sb").Text);
			File.WriteAllText(broken, "");
		}

		[Fact]
		public void OperationTypeFilter_ListsEachTypeAndOnlyItsEvents()
		{
			log.WriteNewlog("登录失败", "a");
			log.WriteNewlog("登录", "b");
			log.WriteNewlog("退出", "c");
			log.WriteNewlog("登录", "d");
			ELForm viewer = OpenViewer();
			ComboBox types = Find<ComboBox>(viewer, "operationCombBox");

			// Types follow 全部 in first-seen order without duplicates, although 登录 was written
			// twice.
			Assert.Equal(new[] { "全部", "登录失败", "登录", "退出" }, types.Items.Cast<string>());
			types.SelectedItem = "登录";
			Assert.Equal(new[] { "b", "d" }, Column(viewer, 2));
			types.SelectedItem = "登录失败";
			Assert.Equal(new[] { "a" }, Column(viewer, 2));
			// Index 0 is 全部, which brings back all four events.
			types.SelectedIndex = 0;
			Assert.Equal(4, viewer.lv.Items.Count);
		}

		[Fact]
		public void ClickingTheTimeColumn_TogglesDescendingAndAscending()
		{
			Touch();
			// Writes the hour file directly so the times sit out of order: 02, 03, 01.
			File.WriteAllText(FileOf(DateTime.Now), "<SystemLog>" + string.Concat(
				new[] { "10:00:02", "10:00:03", "10:00:01" }.Select(t =>
					"<Event>\n<Date>" + t + "</Date>\n<operationType>登录</operationType>\n<Content>x</Content>\n</Event>")) +
				"</SystemLog>");
			ELForm viewer = OpenViewer();
			// OnColumnClick is protected, so reflection raises the click without showing a window.
			MethodInfo click = typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance);
			Action<int> clickColumn = c => click.Invoke(viewer.lv, new object[] { new ColumnClickEventArgs(c) });

			clickColumn(0);
			Assert.Equal(new[] { "10:00:03", "10:00:02", "10:00:01" }, Column(viewer, 0));
			// Clicking another column leaves Sorting at Descending, so the next click on time
			// still toggles to ascending.
			clickColumn(2);
			Assert.Equal(SortOrder.Descending, viewer.lv.Sorting);
			clickColumn(0);
			Assert.Equal(new[] { "10:00:01", "10:00:02", "10:00:03" }, Column(viewer, 0));
		}

		[Fact]
		public void OpenViewer_ShowsANewEventAtOnce_WhileItsHourAndTypeAreShown()
		{
			ELForm viewer = OpenViewer();
			Assert.Empty(viewer.lv.Items);

			// Nothing reloads the viewer here; it must pick up the event as it is written.
			log.WriteNewlog("登录", "a");
			Assert.Equal(new[] { "a" }, Column(viewer, 2));

			DateTimePicker hour = Find<DateTimePicker>(viewer, "dtp_sd");
			hour.Value = DateTime.Now.AddHours(-1);
			// Lands in the current hour's file while an earlier hour is shown, so it stays hidden
			// until the picker returns.
			log.WriteNewlog("登录", "b");
			Assert.Empty(viewer.lv.Items);

			hour.Value = DateTime.Now;
			Find<ComboBox>(viewer, "operationCombBox").SelectedItem = "登录";
			// With 登录 selected, the live update drops 退出 but lists 登录.
			log.WriteNewlog("退出", "c");
			log.WriteNewlog("登录", "d");
			Assert.Equal(new[] { "a", "b", "d" }, Column(viewer, 2));
		}

		[Fact]
		public void CloseButton_ClosesTheViewer_AndReadLogOpensAFreshOne()
		{
			ELForm first = OpenViewer();
			// The Close handler must dispose the viewer, not just hide it.
			Find<Button>(first, "buttonClose").PerformClick();
			Assert.True(first.IsDisposed);

			log.WriteNewlog("登录", "x");
			// The new viewer reads the file afresh, listing the event written while no viewer was
			// open.
			ELForm second = OpenViewer();
			Assert.NotSame(first, second);
			Assert.Equal(new[] { "x" }, Column(second, 2));
		}

		[Fact]
		public void DeletionDialog_StartsAtTheRetentionCutoff_AndDeletesTheFilesBeforeIt()
		{
			using (LogFileManage dialog = new LogFileManage(7))
			{
				DateTime picked = Find<DateTimePicker>(dialog, "TimerPicker").Value;
				// The picker starts at now minus the 7 days passed in, allowing a minute for
				// construction.
				Assert.InRange(DateTime.Now.AddDays(-7) - picked, TimeSpan.Zero, TimeSpan.FromMinutes(1));

				string[] before = { FileOf(picked.AddHours(-1)), FileOf(picked.AddHours(-2)), FileOf(picked.AddHours(-3)) };
				string after = FileOf(picked.AddHours(1));
				Touch(before.Concat(new[] { after }).ToArray());
				// The first listed file that is due cannot be deleted; the rest still are.
				string stuck = Directory.GetFiles(XServerParam.LogDir).First(before.Contains);
				Chattr("+i", stuck);
				// The finally clears the flag even if deletion throws, so the temp file stays
				// removable.
				try { Eventlog.DeleteLogFile(picked, false); }
				finally { Chattr("-i", stuck); }
				// Survivors are the locked file, since one failure must not stop the others, and
				// the file after the picked time.
				Assert.Equal(new[] { stuck, after }, before.Concat(new[] { after }).Where(File.Exists));
			}
		}
	}
}
