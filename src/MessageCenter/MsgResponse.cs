/*
 * User control showing one reply (responder, time and text) with a box to mark it read. Setting
 * Content fills the text box and resizes the control through PalResize. Checking the box records
 * the viewer in MessageRead through WriteRead. ReMsgEdit hands the message ID and reply number to
 * subscribers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace MessageCenter
{
	/// <summary>
	/// MsgResponse 的摘要说明。
	/// </summary>
	public class MsgResponse : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblRe;
		private System.Windows.Forms.RichTextBox txtContent;
		private System.Windows.Forms.Label lblReTime;
		private System.Windows.Forms.CheckBox chkRead;

		/// <summary>
		/// Backing delegate that the explicit add and remove accessors of ReMsgEdit combine onto.
		/// </summary>
		private ReMsgEventHandler reMsgEdit;

		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private string mResponse="";
		private string mResponseTime="";
		private string mContent="";
		private int mMsgID=0;
		private int mReNo=0;
		private string opname="";

		public MsgResponse(int mid,int no,string op)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			mMsgID=mid;
			opname=op;
			mReNo=no;
		}


		#region 事件处理函数
		public event ReMsgEventHandler ReMsgEdit
		{
			add{reMsgEdit+=value;}
			remove{reMsgEdit-=value;}
		}
		#endregion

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
		///消息回复次数编号
		/// </summary>
		public int ReNo
		{
			get
			{
				return mReNo;
			}
		}

		/// <summary>
		/// 回复人
		/// </summary>
		public string Response
		{
			get
			{
				return mResponse;
			}
			set
			{
				mResponse=value;
				lblRe.Text="回复人："+mResponse;
			}
		}

		/// <summary>
		/// 回复时间
		/// </summary>
		public string ResponseTime
		{
			get
			{
				return mResponseTime;
			}
			set
			{
				mResponseTime=value;
				lblReTime.Text="回复时间："+mResponseTime;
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
				// 52 is the byte width of one text line.
				this.Height=PalResize(txtContent.Text,52);
			}
		}

		/// <summary>
		/// 根据消息内容调整界面大小
		/// </summary>
		internal static int PalResize(string txt,int ByteNum)
		{
			// Each newline-separated segment counts as ceil(bytes/ByteNum) lines, and one more is
			// added at the end. The height is 21 (the header panel) plus lines*16.7, truncated.
			// Example: one 60-byte segment with ByteNum 52 gives 2 lines, plus 1 makes 3, so 21+50
			// = 71.
			string tmpStr=txt;
			int contenlen,lines=0;
			while(true)
			{
				int nPosition=tmpStr.IndexOf("\n");
				// An empty final segment adds nothing, while an empty middle line counts as one.
				if(nPosition==-1)
				{
					contenlen=cPublic.GetStrBytes(tmpStr);
					lines=lines+contenlen/ByteNum;
					if(contenlen%ByteNum!=0)
						lines=lines+1;
					break;
				}
				contenlen=cPublic.GetStrBytes(tmpStr.Substring(0,nPosition));
				if(contenlen>ByteNum)
				{
					lines=lines+contenlen/ByteNum;
					if(contenlen%ByteNum!=0)
						lines=lines+1;
				}
				else
					lines=lines+1;

				tmpStr=tmpStr.Substring(nPosition+1);
				// A trailing newline ends the loop without adding a line.
				if(tmpStr=="")
					break;
			}
			//总行数
			lines=lines+1;
			//控制大小
			double inteval=lines*16.7;
			return 21+(int)(inteval);
		}

		#region 事件触发函数
		protected virtual void OnReMsgEdit(ReMsgEventArgs e)
		{
			// The local copy keeps a handler removed after the null check from causing a null
			// call.
			ReMsgEventHandler handler=reMsgEdit;
			if(handler!=null)
			{
				handler(this,e);
			}
		}
		#endregion

		#region 事件处理函数
		private void linkEdit_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			OnReMsgEdit(new ReMsgEventArgs(mMsgID,mReNo));
		}
		#endregion

		private void chkRead_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only checking writes; unchecking leaves the stored record.
			if(chkRead.Checked==false)
				return;
			// The responder marking their own reply writes nothing.
			if(opname.CompareTo(Response)==0)
				return;
			WriteRead(MsgID.ToString()," and ReNo="+ReNo.ToString(),ReNo.ToString(),opname);
		}

		/// <summary>
		/// 写入阅读记录(已写过的不再写)
		/// </summary>
		internal static void WriteRead(string msgid,string renoWhere,string reno,string opname)
		{
			// renoWhere is appended verbatim after the ID test, so an empty string matches every
			// reply of the message.
			string name=opname.Replace("'","''");

			try
			{
				// Each call opens its own connection.
				DBclass dbc=new DBclass();
				string strsql="select Name from MessageRead where ID="+msgid;
				strsql=strsql+renoWhere+" and Name='"+name+"'";
				DataSet myds=new DataSet();
				dbc.FillDataSet(strsql,myds,"name");
				// Inserts only when no matching row exists, so repeated checks store one record.
				if(myds.Tables["name"].Rows.Count<1)
				{
					strsql="insert into MessageRead (ID,ReNo,Name)values("+msgid;
					strsql=strsql+","+reno+",'"+name+"')";
					dbc.UpdateCommand(strsql);
				}
			}
			catch(Exception er)
			{
				MessageBox.Show("写入阅读错误!请重试"+er.Message,"提示：",
					MessageBoxButtons.OK,MessageBoxIcon.Error);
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
			this.panel1 = new System.Windows.Forms.Panel();
			this.chkRead = new System.Windows.Forms.CheckBox();
			this.lblReTime = new System.Windows.Forms.Label();
			this.lblRe = new System.Windows.Forms.Label();
			this.txtContent = new System.Windows.Forms.RichTextBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.LightBlue;
			this.panel1.Controls.Add(this.chkRead);
			this.panel1.Controls.Add(this.lblReTime);
			this.panel1.Controls.Add(this.lblRe);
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
			this.chkRead.Location = new System.Drawing.Point(306, 2);
			this.chkRead.Name = "chkRead";
			this.chkRead.Size = new System.Drawing.Size(45, 16);
			this.chkRead.TabIndex = 2;
			this.chkRead.Text = "已阅";
			this.chkRead.UseVisualStyleBackColor = true;
			this.chkRead.CheckedChanged += new System.EventHandler(this.chkRead_CheckedChanged);
			// 
			// lblReTime
			// 
			this.lblReTime.AutoSize = true;
			this.lblReTime.Location = new System.Drawing.Point(121, 4);
			this.lblReTime.Name = "lblReTime";
			this.lblReTime.Size = new System.Drawing.Size(179, 12);
			this.lblReTime.TabIndex = 1;
			this.lblReTime.Text = "回复时间：2006-02-11 12:00:00";
			// 
			// lblRe
			// 
			this.lblRe.AutoSize = true;
			this.lblRe.Location = new System.Drawing.Point(4, 4);
			this.lblRe.Name = "lblRe";
			this.lblRe.Size = new System.Drawing.Size(53, 12);
			this.lblRe.TabIndex = 0;
			this.lblRe.Text = "回复人：";
			// 
			// txtContent
			// 
			this.txtContent.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtContent.Location = new System.Drawing.Point(0, 21);
			this.txtContent.Name = "txtContent";
			this.txtContent.Size = new System.Drawing.Size(377, 80);
			this.txtContent.TabIndex = 1;
			this.txtContent.Text = "";
			// 
			// MsgResponse
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.txtContent);
			this.Controls.Add(this.panel1);
			this.Name = "MsgResponse";
			this.Size = new System.Drawing.Size(377, 101);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
