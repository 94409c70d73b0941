/*
 * A user control that shows one message: a top strip with sender, send time, reply-needed labels
 * and a read checkbox, a recipient row holding a hidden private marker, and the content filling
 * the rest. The message id and the current operator are fixed at construction. Each property
 * setter stores its value and rewrites its label at once, so the display follows the order in
 * which callers set them. Setting Content also resizes the whole control, and ticking the read box
 * records the read through MsgResponse.WriteRead.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MessageCenter
{
	/// <summary>
	/// MsgMain 显示消息主体。
	/// </summary>
	public class MsgMain : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblSend;
		private System.Windows.Forms.Label lblSendTime;
		private System.Windows.Forms.Label lblNeedResponse;
		private System.Windows.Forms.Label lblPrivate;
		private System.Windows.Forms.CheckBox chkRead;
		private System.Windows.Forms.Label lblAccept;
		private System.Windows.Forms.RichTextBox txtContent;

		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private int mID=0;
		private string mSend="";
		private string mSendTime="";
		private string mNeedResponse="";
		private string mAccept="";
		private string mContent="";
		private bool mIsPrivate=false;
		private string opname="";

		public MsgMain(int id,string op)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			mID=id;
			// opname is the current operator; the read checkbox compares it with Send to decide
			// whether to record anything.
			opname=op;
		}

		/// <summary>
		/// 消息编号
		/// </summary>
		public int ID
		{
			get
			{
				return mID;
			}
		}

		/// <summary>
		/// 发送人
		/// </summary>
		public string Send
		{
			get
			{
				return mSend;
			}
			set
			{
				mSend=value;
				lblSend.Text="发送人："+mSend;
			}
		}

		/// <summary>
		/// 发送时间
		/// </summary>
		public string SendTime
		{
			get
			{
				return mSendTime;
			}
			set
			{
				mSendTime=value;
				lblSendTime.Text="发送时间："+mSendTime;
			}
		}

		/// <summary>
		/// 是否需要回复
		/// </summary>
		public string NeedResponse
		{
			get
			{
				return mNeedResponse;
			}
			set
			{
				mNeedResponse=value;
				lblNeedResponse.Text="需要回复："+mNeedResponse;
			}
		}

		/// <summary>
		/// 接收人
		/// </summary>
		public string Accept
		{
			get
			{
				return mAccept;
			}
			set
			{
				mAccept=value;
				lblAccept.Text="接收人："+mAccept;
			}
		}

		/// <summary>
		/// 消息内容
		/// </summary>
		public string Content
		{
			get
			{
				return mContent;
			}
			set
			{
				mContent=value;
				txtContent.Text=mContent;
				// The height is what MsgResponse.PalResize returns for the text with 52, plus one
				// recipient row's height.
				this.Height=MsgResponse.PalResize(txtContent.Text,52)+lblAccept.Height;
			}
		}

		/// <summary>
		/// 私有消息
		/// </summary>
		public bool IsPrivate
		{
			get
			{
				return mIsPrivate;
			}
			set
			{
				mIsPrivate=value;
				// lblPrivate is a child of lblAccept, so the marker appears on the recipient row,
				// not in the top strip.
				lblPrivate.Visible=mIsPrivate;
			}
		}

		private void chkRead_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only a change to checked is acted on; unticking records nothing.
			if(chkRead.Checked==false)
				return;
			// A CompareTo result of 0 means the operator is the sender, whose reads of their own
			// message are not recorded.
			if(opname.CompareTo(Send)==0)
				return;
			MsgResponse.WriteRead(ID.ToString()," and ReNo is null","null",opname);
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
			this.panel1 = new System.Windows.Forms.Panel();
			this.chkRead = new System.Windows.Forms.CheckBox();
			this.lblPrivate = new System.Windows.Forms.Label();
			this.lblNeedResponse = new System.Windows.Forms.Label();
			this.lblSendTime = new System.Windows.Forms.Label();
			this.lblSend = new System.Windows.Forms.Label();
			this.lblAccept = new System.Windows.Forms.Label();
			this.txtContent = new System.Windows.Forms.RichTextBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.LightSteelBlue;
			this.panel1.Controls.Add(this.chkRead);
			this.panel1.Controls.Add(this.lblNeedResponse);
			this.panel1.Controls.Add(this.lblSendTime);
			this.panel1.Controls.Add(this.lblSend);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(377, 21);
			this.panel1.TabIndex = 0;
			// 
			// chkRead
			// 
			this.chkRead.AutoSize = true;
			this.chkRead.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkRead.Location = new System.Drawing.Point(326, 2);
			this.chkRead.Name = "chkRead";
			this.chkRead.Size = new System.Drawing.Size(45, 16);
			this.chkRead.TabIndex = 4;
			this.chkRead.Text = "已阅";
			this.chkRead.UseVisualStyleBackColor = true;
			this.chkRead.CheckedChanged += new System.EventHandler(this.chkRead_CheckedChanged);
			// 
			// lblPrivate
			// 
			this.lblPrivate.AutoSize = true;
			this.lblPrivate.ForeColor = System.Drawing.Color.Red;
			this.lblPrivate.Location = new System.Drawing.Point(326, 4);
			this.lblPrivate.Name = "lblPrivate";
			this.lblPrivate.Size = new System.Drawing.Size(29, 12);
			this.lblPrivate.TabIndex = 0;
			this.lblPrivate.Text = "私有";
			this.lblPrivate.Visible = false;
			// 
			// lblNeedResponse
			// 
			this.lblNeedResponse.AutoSize = true;
			this.lblNeedResponse.Location = new System.Drawing.Point(252, 4);
			this.lblNeedResponse.Name = "lblNeedResponse";
			this.lblNeedResponse.Size = new System.Drawing.Size(65, 12);
			this.lblNeedResponse.TabIndex = 2;
			this.lblNeedResponse.Text = "需要回复：";
			// 
			// lblSendTime
			// 
			this.lblSendTime.AutoSize = true;
			this.lblSendTime.Location = new System.Drawing.Point(76, 4);
			this.lblSendTime.Name = "lblSendTime";
			this.lblSendTime.Size = new System.Drawing.Size(125, 12);
			this.lblSendTime.TabIndex = 1;
			this.lblSendTime.Text = "发送时间：";
			// 
			// lblSend
			// 
			this.lblSend.AutoSize = true;
			this.lblSend.Location = new System.Drawing.Point(4, 4);
			this.lblSend.Name = "lblSend";
			this.lblSend.Size = new System.Drawing.Size(53, 12);
			this.lblSend.TabIndex = 0;
			this.lblSend.Text = "发送人：";
			// 
			// lblAccept
			// 
			this.lblAccept.BackColor = System.Drawing.Color.AliceBlue;
			this.lblAccept.Controls.Add(this.lblPrivate);
			this.lblAccept.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblAccept.Location = new System.Drawing.Point(0, 21);
			this.lblAccept.Name = "lblAccept";
			this.lblAccept.Padding = new System.Windows.Forms.Padding(2, 4, 0, 0);
			this.lblAccept.Size = new System.Drawing.Size(377, 21);
			this.lblAccept.TabIndex = 1;
			this.lblAccept.Text = "接收人：";
			// 
			// txtContent
			// 
			this.txtContent.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtContent.Location = new System.Drawing.Point(0, 42);
			this.txtContent.Name = "txtContent";
			this.txtContent.Size = new System.Drawing.Size(377, 80);
			this.txtContent.TabIndex = 2;
			this.txtContent.Text = "";
			// 
			// MsgMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.txtContent);
			this.Controls.Add(this.lblAccept);
			this.Controls.Add(this.panel1);
			this.Name = "MsgMain";
			this.Size = new System.Drawing.Size(377, 122);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
