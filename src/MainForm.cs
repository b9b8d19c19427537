/*
 * Main window: the two text boxes feed an Eventlog instance that records an event, and the status
 * bar reports the returned success flag, while the other two buttons hand reading and deletion to
 * that same instance. The constructor lays out the controls, spreads the form's background image
 * over them, then registers itself as XGlobal.mainForm.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SocketLibrary;

namespace BrabeLix
{
	/// <summary>
	/// The main window: writes events and opens the log viewer and the deletion dialog.
	/// </summary>
	public class MainForm : FormCAWSAWSBase
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxType;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxContent;
		private System.Windows.Forms.Button buttonWrite;
		private System.Windows.Forms.Button buttonRead;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.StatusBar Sb;
		private System.ComponentModel.Container components = null;
		private Eventlog eventlog = new Eventlog();

		public MainForm()
		{
			InitializeComponent();
			// Must follow InitializeComponent: SetAllBackground walks Controls recursively, so
			// before layout there would be no children to receive the image.
			XGlobal.SetAllBackground(this,base.BackgroundImage);
			// Set last, once the form is fully built, so code reading XGlobal.mainForm never sees
			// it half initialised.
			XGlobal.mainForm = this;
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
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxType = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxContent = new System.Windows.Forms.TextBox();
			this.buttonWrite = new System.Windows.Forms.Button();
			this.buttonRead = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.Sb = new System.Windows.Forms.StatusBar();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 21);
			this.label1.TabIndex = 0;
			this.label1.Text = "操作类型：";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxType
			// 
			this.textBoxType.Location = new System.Drawing.Point(104, 24);
			this.textBoxType.Name = "textBoxType";
			this.textBoxType.Size = new System.Drawing.Size(240, 21);
			this.textBoxType.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 21);
			this.label2.TabIndex = 2;
			this.label2.Text = "日志内容：";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxContent
			// 
			this.textBoxContent.Location = new System.Drawing.Point(104, 56);
			this.textBoxContent.Name = "textBoxContent";
			this.textBoxContent.Size = new System.Drawing.Size(240, 21);
			this.textBoxContent.TabIndex = 3;
			// 
			// buttonWrite
			// 
			this.buttonWrite.FlatStyle =System.Windows.Forms.FlatStyle.System;
			this.buttonWrite.Location = new System.Drawing.Point(24, 96);
			this.buttonWrite.Name = "buttonWrite";
			this.buttonWrite.Size = new System.Drawing.Size(96, 24);
			this.buttonWrite.TabIndex = 4;
			this.buttonWrite.Text = "写入日志(&W)";
			this.buttonWrite.Click += new System.EventHandler(this.buttonWrite_Click);
			// 
			// buttonRead
			// 
			this.buttonRead.FlatStyle =System.Windows.Forms.FlatStyle.System;
			this.buttonRead.Location = new System.Drawing.Point(136, 96);
			this.buttonRead.Name = "buttonRead";
			this.buttonRead.Size = new System.Drawing.Size(96, 24);
			this.buttonRead.TabIndex = 5;
			this.buttonRead.Text = "系统日志(&L)";
			this.buttonRead.Click += new System.EventHandler(this.buttonRead_Click);
			// 
			// buttonDelete
			// 
			this.buttonDelete.FlatStyle =System.Windows.Forms.FlatStyle.System;
			this.buttonDelete.Location = new System.Drawing.Point(248, 96);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(96, 24);
			this.buttonDelete.TabIndex = 6;
			this.buttonDelete.Text = "日志删除(&D)";
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// Sb
			// 
			this.Sb.Location = new System.Drawing.Point(0, 138);
			this.Sb.Name = "Sb";
			this.Sb.Size = new System.Drawing.Size(370, 22);
			this.Sb.TabIndex = 7;
			this.Sb.Text = "就绪";
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(370, 160);
			this.Controls.Add(this.Sb);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonRead);
			this.Controls.Add(this.buttonWrite);
			this.Controls.Add(this.textBoxContent);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxType);
			this.Controls.Add(this.label1);
			this.FormBorderStyle =System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition =System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "事件日志";
			this.ResumeLayout(false);

		}
		#endregion
		private void buttonWrite_Click(object sender, System.EventArgs e)
		{
			// The text box values go through unchanged, empty ones included; only the returned
			// bool is inspected.
			if(eventlog.WriteNewlog(textBoxType.Text,textBoxContent.Text))
				Sb.Text = "日志写入成功";
			else
				Sb.Text = "日志写入失败";
		}

		private void buttonRead_Click(object sender, System.EventArgs e)
		{
			eventlog.ReadLog();
		}

		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			eventlog.deleteLogFile();
		}
	}
}
