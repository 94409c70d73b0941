/*
 * A user control of two stacked yellow rows showing the reminder date and who has been reminded
 * for one message. The message id is given at construction and is read-only afterwards. RemindDate
 * and Remind each store their text and refresh their label, prefixed with its caption, when set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MessageCenter
{
	/// <summary>
	/// MsgRemind 显示消息提醒情况。
	/// </summary>
	public class MsgRemind : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label lblRemindDate;
		private System.Windows.Forms.Label lblRemind;

		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private int mMsgID=0;
		private string mRemindDate="";
		private string mRemind="";

		public MsgRemind(int msgid)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			// No setter exists for MsgID, so the control stays tied to this message.
			mMsgID=msgid;
		}

		/// <summary>
		/// 消息编号
		/// </summary>
		public int MsgID
		{
			get
			{
				return mMsgID;
			}
		}

		/// <summary>
		/// 提醒日期
		/// </summary>
		public string RemindDate
		{
			get
			{
				return mRemindDate;
			}
			set
			{
				mRemindDate=value;
				lblRemindDate.Text="提醒日期："+mRemindDate;
			}
		}

		/// <summary>
		/// 已提醒人员
		/// </summary>
		public string Remind
		{
			get
			{
				return mRemind;
			}
			set
			{
				mRemind=value;
				lblRemind.Text="已提醒："+mRemind;
			}
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region 组件设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.lblRemindDate = new System.Windows.Forms.Label();
			this.lblRemind = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblRemindDate
			// 
			this.lblRemindDate.BackColor = System.Drawing.Color.LightYellow;
			this.lblRemindDate.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblRemindDate.Location = new System.Drawing.Point(0, 0);
			this.lblRemindDate.Name = "lblRemindDate";
			this.lblRemindDate.Padding = new System.Windows.Forms.Padding(2, 4, 0, 0);
			this.lblRemindDate.Size = new System.Drawing.Size(377, 21);
			this.lblRemindDate.TabIndex = 0;
			this.lblRemindDate.Text = "提醒日期：";
			// 
			// lblRemind
			// 
			this.lblRemind.BackColor = System.Drawing.Color.LightYellow;
			this.lblRemind.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblRemind.Location = new System.Drawing.Point(0, 21);
			this.lblRemind.Name = "lblRemind";
			this.lblRemind.Padding = new System.Windows.Forms.Padding(2, 4, 0, 0);
			this.lblRemind.Size = new System.Drawing.Size(377, 21);
			this.lblRemind.TabIndex = 1;
			this.lblRemind.Text = "已提醒：";
			// 
			// MsgRemind
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lblRemind);
			this.Controls.Add(this.lblRemindDate);
			this.Name = "MsgRemind";
			this.Size = new System.Drawing.Size(377, 42);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
