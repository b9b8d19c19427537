/*
 * Shows one hour's XML event log in a list, filtered by operation type. Picking an hour in dtp_sd
 * runs initComboBox, which refills the type list from that hour's file and sets logfile, and then
 * runs search, which reads the same file and adds the matching events. Changing the type reruns
 * search alone. logfile is the state these methods share: search needs it to be set first, and
 * addNewLogScreen compares it with the current hour before it appends an event pushed by Eventlog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using SocketLibrary;

namespace BrabeLix
{
	public class ELForm : FormCAWSAWSBase
	{
		public System.Windows.Forms.ListView lv;
		private System.Windows.Forms.ColumnHeader ch1;
		private System.Windows.Forms.ColumnHeader ch2;
		private System.Windows.Forms.ColumnHeader ch3;
		private System.Windows.Forms.StatusBar Sb;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.ComboBox operationCombBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.DateTimePicker dtp_sd;
		private System.Windows.Forms.ListViewItem lvi;
		/// <summary>
		/// Log folder with a trailing backslash, so appending a file name gives a full path.
		/// </summary>
		private string logdir;                                 
		private string logfile ;
		private System.ComponentModel.Container components=null;                                                    
		public ELForm()
		{
			InitializeComponent();
			XGlobal.SetAllBackground(this,base.BackgroundImage);
			logdir=XGlobal.IncludeTrailingBackslash(XServerParam.LogDir); //获取Log文件夹路径       
			// Failure to create the folder is ignored; search then finds no file and shows an
			// empty list.
			try			{
				if (!Directory.Exists(logdir))
				{
					try
					{
						Directory.CreateDirectory(logdir);
					}
					catch
					{}
				}
			}
			catch
			{}
			dtp_sd.Value = DateTime.Now;
			// Loads the current hour at once, by the same path that a user's change of the picker
			// takes.
			dtp_sd_ValueChanged(null,null);	
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ELForm));
			this.lv = new System.Windows.Forms.ListView();
			this.ch1 = new System.Windows.Forms.ColumnHeader();
			this.ch3 = new System.Windows.Forms.ColumnHeader();
			this.ch2 = new System.Windows.Forms.ColumnHeader();
			this.Sb = new System.Windows.Forms.StatusBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonClose = new System.Windows.Forms.Button();
			this.operationCombBox = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.dtp_sd = new System.Windows.Forms.DateTimePicker();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lv
			// 
			this.lv.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																				 this.ch1,
																				 this.ch3,
																				 this.ch2});
			this.lv.Dock =System.Windows.Forms.DockStyle.Fill;
			this.lv.Location = new System.Drawing.Point(0, 56);
			this.lv.Name = "lv";
			this.lv.Size = new System.Drawing.Size(794, 450);
			this.lv.TabIndex = 1;
			this.lv.UseCompatibleStateImageBehavior = false;
			this.lv.View = System.Windows.Forms.View.Details;
			this.lv.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lv_ColumnClick);
			// 
			// ch1
			// 
			this.ch1.Text = "日志时间";
			this.ch1.Width = 120;
			// 
			// ch3
			// 
			this.ch3.Text = "操作类型";
			this.ch3.Width = 116;
			// 
			// ch2
			// 
			this.ch2.Text = "日志内容";
			this.ch2.Width = 545;
			// 
			// Sb
			// 
			this.Sb.Location = new System.Drawing.Point(0, 506);
			this.Sb.Name = "Sb";
			this.Sb.Size = new System.Drawing.Size(794, 22);
			this.Sb.TabIndex = 2;
			this.Sb.Text = "就绪";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.buttonClose);
			this.panel1.Controls.Add(this.operationCombBox);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.dtp_sd);
			this.panel1.Dock =System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(794, 56);
			this.panel1.TabIndex = 3;
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult =System.Windows.Forms.DialogResult.OK;
			this.buttonClose.FlatStyle =System.Windows.Forms.FlatStyle.System;
			this.buttonClose.Location = new System.Drawing.Point(681, 16);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(72, 24);
			this.buttonClose.TabIndex = 9;
			this.buttonClose.Text = "关闭(&C)";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// operationCombBox
			// 
			this.operationCombBox.DropDownStyle =System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.operationCombBox.ItemHeight = 12;
			this.operationCombBox.Items.AddRange(new object[] {
																  "全部"});
			this.operationCombBox.Location = new System.Drawing.Point(416, 18);
			this.operationCombBox.Name = "operationCombBox";
			this.operationCombBox.Size = new System.Drawing.Size(151, 20);
			this.operationCombBox.TabIndex = 5;
			this.operationCombBox.SelectedIndexChanged += new System.EventHandler(this.operationCombBox_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.BackColor =System.Drawing.Color.Transparent;
			this.label2.Location = new System.Drawing.Point(328, 18);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 20);
			this.label2.TabIndex = 8;
			this.label2.Text = "操作类型：";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label1
			// 
			this.label1.BackColor =System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(64, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 20);
			this.label1.TabIndex = 7;
			this.label1.Text = "查询时间：";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// dtp_sd
			// 
			this.dtp_sd.CustomFormat = "yyyy年MM月dd日 HH时";
			this.dtp_sd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtp_sd.Location = new System.Drawing.Point(145, 18);
			this.dtp_sd.Name = "dtp_sd";
			this.dtp_sd.ShowUpDown = true;
			this.dtp_sd.Size = new System.Drawing.Size(167, 21);
			this.dtp_sd.TabIndex = 6;
			this.dtp_sd.Value = new System.DateTime(2005, 4, 24, 11, 2, 33, 265);
			this.dtp_sd.ValueChanged += new System.EventHandler(this.dtp_sd_ValueChanged);
			// 
			// ELForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(794, 528);
			this.Controls.Add(this.lv);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.Sb);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ELForm";
			this.ShowInTaskbar = true;
			this.StartPosition =System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "系统日志 -[GARTABEXAnyWhere Apply]";
			this.Closed += new System.EventHandler(this.ELForm_Closed);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private void search()
		{
			string strFile = logdir+logfile;
			if(!System.IO.File.Exists(strFile))
			{
				lv.Items.Clear();
				Sb.Text = "没有这个日期的日志。";
				return;	//文件不存在
			}
			XmlTextReader xmlread = null;
			try
			{
				Sb.Text = "正在读取日志文件......";
                lv.Items.Clear();

				string sDate = "";
				string sContent = "";
				string sType = "";
				// Rebuilds the path from the picker, which gives the same folder and name that
				// initComboBox stored in logfile.
				strFile = Eventlog.GetXMLFileName(dtp_sd.Value);
				logfile = Path.GetFileName(strFile);
				xmlread = new XmlTextReader(strFile);
				// With no resolver, DTDs and external entities named in the file are not fetched.
				xmlread.XmlResolver = null;
				string sc = operationCombBox.Text;
				// Index 0 is the 全部 entry that initComboBox always puts first, so selecting it
				// means no filter.
				bool bAll = (operationCombBox.SelectedIndex==0);
				while(xmlread.Read())
				{
					if(xmlread.NodeType==XmlNodeType.Element)
					{
						if(xmlread.Name=="Date")
						{
							sDate=xmlread.ReadElementString();
						}
						else if(xmlread.Name=="operationType")
						{
							sType =xmlread.ReadElementString();
						}
						else if(xmlread.Name=="Content")
						{
							sContent = xmlread.ReadElementString();
						}
						// A row is made only once Date, operationType and Content are all
						// non-empty, so it is added when the third of an event's elements is read,
						// in any order. All three are then reset, whether or not the row passed
						// the filter.
						if(sContent!="" && sDate!="" && sType!="")
						{
							if(bAll || sType  == sc)
							{
								lvi = new ListViewItem(sDate);
								lvi.SubItems.Add(sType);
								lvi.SubItems.Add(sContent);
								lv.Items.Add(lvi);
							}
							sDate ="";
							sContent="";
							sType = "";
						}
					}
				}
				Sb.Text = "日志读取完毕";
				xmlread.Close();
			}
			catch(Exception e)
			{
				if(xmlread!=null)	xmlread.Close();
				// On a read error, the rows already added stay and the status bar shows the
				// exception message.
				Sb.Text = e.Message;
			}

		}
		private bool initComboBox()
		{
			XmlTextReader xmlread = null;
			try
			{
				this.operationCombBox.Items.Clear();
				this.operationCombBox.Items.Add("全部");
				logfile = Path.GetFileName(Eventlog.GetXMLFileName(dtp_sd.Value));
				if(System.IO.File.Exists(logdir+logfile))
				{
					xmlread = new XmlTextReader(logdir+logfile);
					xmlread.XmlResolver = null;
					while(xmlread.Read())
					{
						if(xmlread.Name=="operationType")
						{
							string sItem =xmlread.ReadElementString();
							// Skips only a type already listed under the same name.
							if(operationCombBox.FindStringExact(sItem)<0)
								operationCombBox.Items.Add(sItem);
						}
					}
					xmlread.Close();
				}
				else
				{
					lv.Items.Clear();
				}
				// Setting index 0 after the clear changes the selection, so SelectedIndexChanged
				// also runs search.
				operationCombBox.SelectedIndex=0;
			}
			catch
			{
				if(xmlread!=null)	xmlread.Close();
				return false;
			}
			return true;
		}
		private void dtp_sd_ValueChanged(object sender, System.EventArgs e)
		{
			initComboBox();
			search();
		}
		/// <summary>
		/// Called by Eventlog after each successful write while this window exists; the event is
		/// shown only while the current hour and all types or its type are shown.
		/// </summary>
		public void addNewLogScreen(string date,string type,string content)
		{
			if(logfile!=Path.GetFileName(Eventlog.GetXMLFileName(DateTime.Now)))	return;
			if(operationCombBox.SelectedIndex!=0 && type!=operationCombBox.Text)	return;
			lvi = new ListViewItem(date);
			lvi.SubItems.Add(type);
			lvi.SubItems.Add(content);
			lv.Items.Add(lvi);
			lv.Refresh();
			lv.Update();

		}

		private void operationCombBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			search();
		}

		private void ELForm_Closed(object sender, System.EventArgs e)
		{
			// Clears Eventlog's reference, so later writes stop pushing rows here and the next
			// ReadLog creates a new form.
			Eventlog.EndShow();
		}

		private void lv_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Only the time column sorts; the first click on an unsorted list sorts descending,
			// and later clicks alternate.
			if(e.Column!=0) return;
			if(lv.Sorting == System.Windows.Forms.SortOrder.Descending)
				lv.Sorting = System.Windows.Forms.SortOrder.Ascending;
			else
				lv.Sorting = System.Windows.Forms.SortOrder.Descending;
			lv.Sort();
			lv.Refresh();
		}

		private void buttonClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
