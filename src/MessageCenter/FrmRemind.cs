/*
 * Shows the messages picked out by a condition fragment the caller passes in, newest ID first,
 * with the stored type codes turned into labels. Each row's Tag keeps its message ID. 知道了 marks
 * every listed message as reminded for this receiver in MessageAccept and closes the form. 返回
 * closes without changes.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MessageCenter
{
	/// <summary>
	/// FrmRemind 提醒用户未确认的消息。
	/// </summary>
	public class FrmRemind : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView lvMsg;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.ColumnHeader colSend;
		private System.Windows.Forms.ColumnHeader colTime;
		private System.Windows.Forms.ColumnHeader colContent;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnExit;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DBclass dbc=new DBclass();
		/// <summary>
		/// Appended directly after "where 1=1", so it must start with " and "; an empty string
		/// lists every message.
		/// </summary>
		private string msgn="";
		private string opname="";

		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="msgN">要提醒的消息条件，如 " and (  ID=1 or  ID=2)"</param>
		/// <param name="opname">接收人</param>
		public FrmRemind(string msgN,string opname)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			msgn=msgN;
			this.opname=opname;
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
			this.lvMsg = new System.Windows.Forms.ListView();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.colSend = new System.Windows.Forms.ColumnHeader();
			this.colTime = new System.Windows.Forms.ColumnHeader();
			this.colContent = new System.Windows.Forms.ColumnHeader();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvMsg
			// 
			this.lvMsg.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.colType,
				this.colSend,
				this.colTime,
				this.colContent});
			this.lvMsg.FullRowSelect = true;
			this.lvMsg.Location = new System.Drawing.Point(11, 8);
			this.lvMsg.Name = "lvMsg";
			this.lvMsg.Size = new System.Drawing.Size(438, 200);
			this.lvMsg.TabIndex = 0;
			this.lvMsg.View = System.Windows.Forms.View.Details;
			// 
			// colType
			// 
			this.colType.Text = "类型";
			this.colType.Width = 40;
			// 
			// colSend
			// 
			this.colSend.Text = "发送人";
			this.colSend.Width = 60;
			// 
			// colTime
			// 
			this.colTime.Text = "时间";
			this.colTime.Width = 140;
			// 
			// colContent
			// 
			this.colContent.Text = "内容";
			this.colContent.Width = 190;
			// 
			// btnOK
			// 
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnOK.Location = new System.Drawing.Point(295, 218);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(76, 21);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "知道了";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnExit
			// 
			this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnExit.Location = new System.Drawing.Point(373, 218);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(76, 21);
			this.btnExit.TabIndex = 2;
			this.btnExit.Text = "返回";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// FrmRemind
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(460, 249);
			this.Controls.Add(this.lvMsg);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnExit);
			this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmRemind";
			this.ShowInTaskbar = false;
			this.Text = "消息提醒";
			this.Load += new System.EventHandler(this.FrmRemind_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void FrmRemind_Load(object sender, System.EventArgs e)
		{
			string strsql="select ID,Type,Send,SendTime,Content from MessageList where 1=1"+msgn+" order by ID desc";
			DataSet ds=new DataSet();
			dbc.FillDataSet(strsql,ds,"remind");
			foreach(DataRow dr in ds.Tables["remind"].Rows)
			{
				// Codes are trimmed before comparing; any value other than 0, 1 or 2 is shown as
				// stored.
				string type=dr["Type"].ToString().Trim();
				if(type=="0")
				{
					type="紧急";
				}
				else if(type=="1")
				{
					type="重要";
				}
				else if(type=="2")
				{
					type="普通";
				}
				ListViewItem item=new ListViewItem(type);
				item.SubItems.Add(dr["Send"].ToString());
				item.SubItems.Add(dr["SendTime"].ToString());
				item.SubItems.Add(dr["Content"].ToString());
				// The ID is kept in Tag so btnOK_Click can address the MessageAccept row without
				// re-querying.
				item.Tag=dr["ID"];
				lvMsg.Items.Add(item);
			}
		}

		/// <summary>
		/// 确认已提醒
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Every listed item is confirmed, whether selected or not.
				foreach(ListViewItem item in lvMsg.Items)
				{
					dbc.SqlComm.Parameters.Clear();
					dbc.SqlComm.Parameters.AddWithValue("@ID",Convert.ToInt32(item.Tag));
					dbc.SqlComm.Parameters.AddWithValue("@Accept",opname);
					// IsRemind='1' is set only on the row whose Accept equals this receiver's
					// name.
					dbc.UpdateCommand("update MessageAccept set IsRemind='1' where ID=@ID and Accept=@Accept");
				}
				dbc.SqlComm.Parameters.Clear();
				this.Close();
			}
			catch(Exception er)
			{
				// Updates made earlier in the loop remain applied; only the remaining items stay
				// unconfirmed.
				dbc.SqlComm.Parameters.Clear();
				MessageBox.Show("确认发生错误!请重试"+er.Message,"提示：",
					MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
