/*
 * Dialog that adds one reply to the message whose ID the constructor receives. Load reads the
 * operator name from temp.xml. Reply validates the text, asks for confirmation, takes the next
 * reply number from GetReNo and inserts a ResponseList row. The insert runs through the command of
 * the DBclass, whose connection opens when the form is constructed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace MessageCenter
{
	/// <summary>
	/// FrmMsgResponse 的摘要说明。
	/// </summary>
	public class FrmMsgResponse : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Button btnResponse;
		private System.Windows.Forms.TextBox txtContent;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private string opname="";
		private DBclass dbc=new DBclass();
		private string msgid="";

		public FrmMsgResponse(string id)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			msgid=id;
			InitializeComponent();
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

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMsgResponse));
			this.btnExit = new System.Windows.Forms.Button();
			this.btnResponse = new System.Windows.Forms.Button();
			this.txtContent = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnExit
			// 
			this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnExit.Location = new System.Drawing.Point(202, 173);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(76, 21);
			this.btnExit.TabIndex = 342;
			this.btnExit.Text = "返回";
			this.btnExit.UseVisualStyleBackColor = true;
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// btnResponse
			// 
			this.btnResponse.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnResponse.Location = new System.Drawing.Point(124, 173);
			this.btnResponse.Name = "btnResponse";
			this.btnResponse.Size = new System.Drawing.Size(76, 21);
			this.btnResponse.TabIndex = 341;
			this.btnResponse.Text = "回复";
			this.btnResponse.UseVisualStyleBackColor = true;
			this.btnResponse.Click += new System.EventHandler(this.btnResponse_Click);
			// 
			// txtContent
			// 
			this.txtContent.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.txtContent.Location = new System.Drawing.Point(11, 27);
			this.txtContent.Multiline = true;
			this.txtContent.Name = "txtContent";
			this.txtContent.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtContent.Size = new System.Drawing.Size(287, 128);
			this.txtContent.TabIndex = 335;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.Location = new System.Drawing.Point(14, 4);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(65, 12);
			this.label1.TabIndex = 344;
			this.label1.Text = "回复内容：";
			// 
			// FrmMsgResponse
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(310, 234);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.btnResponse);
			this.Controls.Add(this.txtContent);
			this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmMsgResponse";
			this.ShowInTaskbar = false;
			this.Text = "回复消息";
			this.Load += new System.EventHandler(this.FrmMsgResponse_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void btnResponse_Click(object sender, System.EventArgs e)
		{
			string RepNo;
			string strsql;
			if(txtContent.Text.Trim()=="")
			{
				MessageBox.Show("回复内容不能为空!!","提示:",MessageBoxButtons.OK,MessageBoxIcon.Error);
				txtContent.Focus();
				return;
			}
			// Measured in cPublic.GetStrBytes units; 500 or more is rejected.
			if(cPublic.GetStrBytes(txtContent.Text)>=500)
			{
				MessageBox.Show("回复内容超长!!请分多次回复。","提示:",MessageBoxButtons.OK,MessageBoxIcon.Error);
				txtContent.Focus();
				return;
			}
			// Button2 makes No the default answer.
			if(MessageBox.Show("你确认要回复该消息？","提示",MessageBoxButtons.YesNo, MessageBoxIcon.Question,MessageBoxDefaultButton.Button2    )==DialogResult.No)
			{
				return;
			}
			RepNo=(GetReNo()).ToString();
			try
			{
				strsql="insert into ResponseList (MsgID,ReNo,Response,Content)values(";
				strsql=strsql+"@MsgID,@ReNo,@Response,@Content)";
				// Cleared before and after because SqlComm is shared with GetReNo and every other
				// statement on this DBclass.
				dbc.SqlComm.Parameters.Clear();
				dbc.SqlComm.Parameters.AddWithValue("@MsgID",msgid);
				dbc.SqlComm.Parameters.AddWithValue("@ReNo",RepNo);
				dbc.SqlComm.Parameters.AddWithValue("@Response",opname);
				dbc.SqlComm.Parameters.AddWithValue("@Content",txtContent.Text.Trim());
				dbc.UpdateCommand(strsql);
				dbc.SqlComm.Parameters.Clear();
				this.Close();
			}
			catch(Exception er)
			{
				MessageBox.Show("回复发生错误!请重试"+er.Message,"提示：",
					MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void FrmMsgResponse_Load(object sender, System.EventArgs e)
		{
			CIME.SetIme(this);
			XmlDocument xmldoc=new XmlDocument();
			// A relative path, so it resolves against the working directory, whereas DBclass
			// builds its path from the startup folder.
			xmldoc.Load("temp.xml");
			XmlNode nodez=xmldoc.SelectSingleNode("Temp/Login/Name");
			opname=nodez.InnerText.Trim();
	
		}

		/// <summary>
		/// 得到回复序号
		/// </summary>
		/// <returns></returns>
		private int GetReNo()
		{
			string strsql="SELECT max(ReNo) from ResponseList where MsgID=@MsgID";
			dbc.SqlComm.Parameters.Clear();
			dbc.SqlComm.Parameters.AddWithValue("@MsgID",msgid);
			object obj=dbc.GetSingleValue(strsql);
			dbc.SqlComm.Parameters.Clear();
			int reno=1;
			// With no replies, MAX yields NULL, which arrives as DBNull whose ToString is empty,
			// so the first reply gets 1. A maximum of 3 gives 4.
			if(obj.ToString()!="")
			{
				reno=(int)obj;
				reno=reno+1;
			}
			return reno;
		}
	}
}
