/*
 * Dialog for deleting log files older than a chosen hour, which starts at now minus the automatic
 * retention days. The delete button confirms through Eventlog.DeleteLogFile and leaves the dialog
 * open, and both Enter and Esc close it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SocketLibrary;

namespace BrabeLix
{
	public class LogFileManage : FormCAWSAWSBase
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.DateTimePicker TimerPicker;
		private System.Windows.Forms.Button buttonClear;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Label labelPrompt;
		private System.ComponentModel.Container components = null;

		public LogFileManage(int nLogDeleteIntervalDays)
		{
			InitializeComponent();
			XGlobal.SetAllBackground(this,base.BackgroundImage);
			// A value of 7 puts the picker a week back, the same cutoff WriteNewlog purges at.
			TimerPicker.Value=DateTime.Now.AddDays(-nLogDeleteIntervalDays);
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
			this.TimerPicker = new System.Windows.Forms.DateTimePicker();
			this.labelPrompt = new System.Windows.Forms.Label();
			this.buttonClear = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(40, 32);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 21);
			this.label1.TabIndex = 0;
			this.label1.Text = "请选择日期：";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// TimerPicker
			// 
			this.TimerPicker.CustomFormat = "yyyy年MM月dd日 HH时";
			this.TimerPicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.TimerPicker.Location = new System.Drawing.Point(128, 32);
			this.TimerPicker.Name = "TimerPicker";
			this.TimerPicker.ShowUpDown = true;
			this.TimerPicker.Size = new System.Drawing.Size(192, 21);
			this.TimerPicker.TabIndex = 1;
			// 
			// labelPrompt
			// 
			this.labelPrompt.BackColor =System.Drawing.Color.Transparent;
			this.labelPrompt.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.labelPrompt.ForeColor =System.Drawing.Color.Red;
			this.labelPrompt.Location = new System.Drawing.Point(120, 64);
			this.labelPrompt.Name = "labelPrompt";
			this.labelPrompt.Size = new System.Drawing.Size(192, 24);
			this.labelPrompt.TabIndex = 2;
			this.labelPrompt.Text = "* 该日期以前的日志将会被清除";
			this.labelPrompt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonClear
			// 
			this.buttonClear.FlatStyle =System.Windows.Forms.FlatStyle.System;
			this.buttonClear.Location = new System.Drawing.Point(89, 104);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(72, 24);
			this.buttonClear.TabIndex = 3;
			this.buttonClear.Text = "删除(&D)";
			this.buttonClear.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult =System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.FlatStyle =System.Windows.Forms.FlatStyle.System;
			this.buttonClose.Location = new System.Drawing.Point(209, 104);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(72, 24);
			this.buttonClose.TabIndex = 4;
			this.buttonClose.Text = "取消(&C)";
			// 
			// LogFileManage
			// 
			this.AcceptButton = this.buttonClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(370, 160);
			this.ControlBox = false;
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonClear);
			this.Controls.Add(this.labelPrompt);
			this.Controls.Add(this.TimerPicker);
			this.Controls.Add(this.label1);
			this.FormBorderStyle =System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "LogFileManage";
			this.StartPosition =System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "日志删除 -[GARTABEXAnyWhere Apply]";
			this.ResumeLayout(false);

		}
		#endregion
		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			Eventlog.DeleteLogFile(TimerPicker.Value,true);
		}

	}
}
