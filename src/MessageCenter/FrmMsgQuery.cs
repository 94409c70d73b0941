/*
 * Collects search filters and turns them into a finished query string in the static sqlstr, which
 * the caller reads after the form closes. The query button starts from the operator's visibility
 * condition given by CManMsg.GetMsgInfo and appends parameterized filters for sender, content and
 * date range. It then reads the matching IDs and builds a select over exactly those IDs, or a
 * query that returns nothing when none match. The constructor resets sqlstr, so an empty value
 * after closing means 返回 was pressed without querying.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace MessageCenter
{
	/// <summary>
	/// 查询消息窗体
	/// </summary>
	public class FrmMsgQuery : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtSend;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtContent;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.DateTimePicker dtpFrom;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.DateTimePicker dtpTo;
		private System.Windows.Forms.Button btnQuery;
		private System.Windows.Forms.Button btnExit;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DBclass dbc=new DBclass();
		/// <summary>
		/// The operator's name, department, inside and seeregion values, passed unchanged to
		/// CManMsg.GetMsgInfo.
		/// </summary>
		private string opname="";
		private string opdept="";
		private string opinside="";
		private string opseeregion="";
		/// <summary>
		/// 查询结果的SQL语句，未查询时为空
		/// </summary>
		public static string sqlstr="";

		public FrmMsgQuery(string name, string dept, string inside, string seeregion)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			sqlstr="";
			opname=name;
			opdept=dept;
			opinside=inside;
			opseeregion=seeregion;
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
			this.label1 = new System.Windows.Forms.Label();
			this.txtSend = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtContent = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.dtpFrom = new System.Windows.Forms.DateTimePicker();
			this.label4 = new System.Windows.Forms.Label();
			this.dtpTo = new System.Windows.Forms.DateTimePicker();
			this.btnQuery = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(53, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "发布人：";
			// 
			// txtSend
			// 
			this.txtSend.Location = new System.Drawing.Point(76, 12);
			this.txtSend.Name = "txtSend";
			this.txtSend.Size = new System.Drawing.Size(220, 21);
			this.txtSend.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 46);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(65, 12);
			this.label2.TabIndex = 2;
			this.label2.Text = "消息内容：";
			// 
			// txtContent
			// 
			this.txtContent.Location = new System.Drawing.Point(76, 42);
			this.txtContent.Name = "txtContent";
			this.txtContent.Size = new System.Drawing.Size(220, 21);
			this.txtContent.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 76);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(65, 12);
			this.label3.TabIndex = 4;
			this.label3.Text = "发布日期：";
			// 
			// dtpFrom
			// 
			this.dtpFrom.Checked = false;
			this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpFrom.Location = new System.Drawing.Point(76, 72);
			this.dtpFrom.Name = "dtpFrom";
			this.dtpFrom.ShowCheckBox = true;
			this.dtpFrom.Size = new System.Drawing.Size(100, 21);
			this.dtpFrom.TabIndex = 5;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(180, 76);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(17, 12);
			this.label4.TabIndex = 6;
			this.label4.Text = "至";
			// 
			// dtpTo
			// 
			this.dtpTo.Checked = false;
			this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpTo.Location = new System.Drawing.Point(196, 72);
			this.dtpTo.Name = "dtpTo";
			this.dtpTo.ShowCheckBox = true;
			this.dtpTo.Size = new System.Drawing.Size(100, 21);
			this.dtpTo.TabIndex = 7;
			// 
			// btnQuery
			// 
			this.btnQuery.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnQuery.Location = new System.Drawing.Point(138, 108);
			this.btnQuery.Name = "btnQuery";
			this.btnQuery.Size = new System.Drawing.Size(76, 21);
			this.btnQuery.TabIndex = 8;
			this.btnQuery.Text = "查询";
			this.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
			// 
			// btnExit
			// 
			this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnExit.Location = new System.Drawing.Point(220, 108);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(76, 21);
			this.btnExit.TabIndex = 9;
			this.btnExit.Text = "返回";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// FrmMsgQuery
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(310, 142);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtSend);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtContent);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.dtpFrom);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.dtpTo);
			this.Controls.Add(this.btnQuery);
			this.Controls.Add(this.btnExit);
			this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmMsgQuery";
			this.ShowInTaskbar = false;
			this.Text = "查询消息";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// 按条件查询消息
		/// </summary>
		private void btnQuery_Click(object sender, System.EventArgs e)
		{
			// "where 1=1" lets each later condition be appended uniformly as " and ...".
			string strsql="select ID from MessageList where 1=1"+CManMsg.GetMsgInfo(opname,opdept,opinside,opseeregion);
			dbc.SqlComm.Parameters.Clear();
			if(txtSend.Text.Trim()!="")
			{
				strsql+=" and Send like @Send";
				// Wrapping the text in % makes LIKE a substring match: typing 张 sends %张%.
				dbc.SqlComm.Parameters.AddWithValue("@Send","%"+txtSend.Text.Trim()+"%");
			}
			if(txtContent.Text.Trim()!="")
			{
				strsql+=" and Content like @Content";
				dbc.SqlComm.Parameters.AddWithValue("@Content","%"+txtContent.Text.Trim()+"%");
			}
			// The designer sets Checked to false, so each date bound applies only after its check
			// box is ticked.
			if(dtpFrom.Checked)
			{
				strsql+=" and SendTime>=@From";
				dbc.SqlComm.Parameters.AddWithValue("@From",dtpFrom.Value.ToString("yyyy-MM-dd"));
			}
			if(dtpTo.Checked)
			{
				strsql+=" and SendTime<@To";
				// The end bound is exclusive and moved one day forward: picking day D sends D+1 as
				// yyyy-MM-dd, so every SendTime during D still matches.
				dbc.SqlComm.Parameters.AddWithValue("@To",dtpTo.Value.AddDays(1).ToString("yyyy-MM-dd"));
			}
			string ids="";
			SqlDataReader dr=dbc.ReadData(strsql);
			if(dr!=null)
			{
				while(dr.Read())
				{
					// The IDs are joined with commas, e.g. rows 12, 7 and 3 give "12,7,3".
					ids+=(ids==""?"":",")+dr["ID"].ToString();
				}
				dr.Close();
			}
			dbc.SqlComm.Parameters.Clear();
			if(ids!="")
			{
				// The final query carries the IDs inline and needs no parameters, which is why
				// they are cleared just above.
				sqlstr="select ID,Type,Content from MessageList where ID in("+ids+") order by ID desc";
			}
			else
			{
				// 1=0 returns the same columns with no rows, so the caller can run it like any
				// other result.
				sqlstr="select ID,Type,Content from MessageList where 1=0";
			}
			this.Close();
		}
	}
}
