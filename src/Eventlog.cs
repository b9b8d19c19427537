/*
 * Writes events to one XML file per hour and keeps at most one log window open. WriteNewlog
 * appends an Event to the current hour's file, creating it with a SystemLog root and purging old
 * files when an hour's first event arrives, then pushes the event to the window if it exists.
 * ReadLog creates or reuses that window in the static elForm, and EndShow, called when it closes,
 * clears it. DeleteLogFile removes files for hours before a cutoff, with or without asking.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using SocketLibrary;

namespace BrabeLix
{
	public class Eventlog
	{
		private static ELForm elForm = null;
		public Eventlog()
		{}
		/// <summary>
		/// An event at 14:05 goes to a file named by its date followed by 14 and .xml; the
		/// fixed-width name makes names sort in time order.
		/// </summary>
		public static string GetXMLFileName(DateTime dt)
		{
			return XGlobal.IncludeTrailingBackslash(XServerParam.LogDir)+
				String.Format("{0:yyyyMMddHH}",dt)+".xml";
		}
		public bool WriteNewlog(string operType,string Content)
		{
			try
			{
				if(!Directory.Exists(XServerParam.LogDir))
				{
					try
					{
						Directory.CreateDirectory(XServerParam.LogDir);
					}
					catch
					{
						return false;
					}
				}
				string	    XmlFile = GetXMLFileName(DateTime.Now);
				if(!File.Exists(XmlFile))
				{
					//创建XML文件

					//首先删除过期的日志文件
					// The purge runs only when an hour's first event creates its file, so at most
					// once per hour.
					DeleteLogFile(DateTime.Now.AddDays(-XServerParam.nLogDeleteIntervalDays),false);

					XmlTextWriter twriter = new XmlTextWriter(XmlFile,System.Text.Encoding.Unicode);  
					twriter.WriteStartDocument();
					twriter.WriteStartElement("SystemLog");
					twriter.WriteEndElement();
					twriter.Close(); 
				}
				
				XmlDocument XmlDoc=new XmlDocument(); 
				XmlDoc.XmlResolver = null;
				XmlDoc.Load(XmlFile); 
				
				//创建节点
				XmlElement EventNode = XmlDoc.CreateElement(null,"Event",null);
				//创建子节点
				XmlElement DateNode = XmlDoc.CreateElement(null,"Date",null);
				// Only the time of day is stored; the date and hour come from the file name.
				DateNode.InnerText = DateTime.Now.ToLongTimeString();
				XmlElement ContentNode = XmlDoc.CreateElement(null,"Content",null);
				ContentNode.InnerText = Content;
                XmlElement operTypeNode = XmlDoc.CreateElement(null, "operationType", null);
                operTypeNode.InnerText = operType;
				EventNode.AppendChild(DateNode);
                EventNode.AppendChild(operTypeNode);
				EventNode.AppendChild(ContentNode);
				// Item(0) is the declaration written by WriteStartDocument, so Item(1) is the
				// SystemLog root.
				XmlDoc.ChildNodes.Item(1).AppendChild(EventNode);
				XmlDoc.Save(XmlFile); 
				if(elForm!=null)
				{
					elForm.addNewLogScreen(DateNode.InnerText,operType,Content);
				}
				return true;
			}
			catch
			{
				// Any exception, including one raised by the window update after saving, ends in
				// false instead of reaching the caller.
				return false;
			}
		}

		public void ReadLog()
		{
			if(elForm==null)
			{
				elForm = new ELForm();

				// Owned by the main form when there is one, so it stays above that form.
				if(XGlobal.mainForm!=null)
				{
					XGlobal.mainForm.AddOwnedForm(elForm);
				}
			}
			elForm.Show();
			elForm.BringToFront();
		}

		//删除Log文件
		public static void DeleteLogFile(DateTime dt,bool bPrompt)
		{
			// Any answer but Yes, including Cancel, leaves every file in place.
			if(bPrompt)
			{
				String sm=String.Format("{0:yyyy年MM月dd日HH点}",dt)+"以前的日志将都将被删除！\n您确定吗？";
				if (MessageBox.Show(sm,"警告",MessageBoxButtons.YesNoCancel,
					MessageBoxIcon.Question)!=DialogResult.Yes)	return;
			}
			
			string strDir = XGlobal.IncludeTrailingBackslash(XServerParam.LogDir);
			if(!Directory.Exists(strDir))	return ; //未存在任何日志

			int count=0;
			try
			{
				string[] sFiles = Directory.GetFiles(strDir);
				if(sFiles==null || sFiles.Length==0) return;//无需要的日志文件

				foreach(string sFile in sFiles)
				{
					if(Path.GetExtension(sFile).ToLower()!=".xml")	continue;
					string sDt = String.Format("{0:yyyyMMddHH}",dt);
					string sFileName = Path.GetFileNameWithoutExtension(sFile);
					// A file is removed only for an hour strictly before dt's: with dt at 14
					// o'clock, the file for 13 goes and the one for 14 stays.
					if(sFileName.CompareTo(sDt)<0)
					{
						// A file that cannot be deleted is skipped and not counted.
						try
						{
							File.Delete(strDir+sFileName+".xml");
							count++;
						}
						catch
						{}
					}
				}
			}
			catch
			{}

			if(bPrompt)
			{
				if(count!=0)
					MessageBox.Show("共删除"+count+ "个文件！","删除",MessageBoxButtons.OK,
						MessageBoxIcon.Information);
				else
					MessageBox.Show("没有此日期之前的文件可删除！","删除",MessageBoxButtons.OK,
						MessageBoxIcon.Information);

			}
		}

		public void deleteLogFile()
		{
			LogFileManage logFileManage = new LogFileManage(XServerParam.nLogDeleteIntervalDays );
			logFileManage.ShowDialog();
			logFileManage.Dispose();
		}
		public static void EndShow()
		{
			elForm = null;
		}
	}
}
