/*
 * Lists one message's topic and replies, using a query the caller passes in, and lets the user
 * rewrite the content of the selected row. On load, the IME is switched on for every text box and
 * LoadMsg fills the list. Selecting a row copies its content column into the text box. Save writes
 * the trimmed text to MessageList when the row's type column reads 主题, or to ResponseList
 * otherwise, and then reloads the list. The query must return name, type, time and Content
 * columns.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MessageCenter
{
	/// <summary>
	/// FrmMsgEdit 编辑消息的主题及回复内容。
	/// </summary>
	public class FrmMsgEdit : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView lvMsg;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.ColumnHeader colTime;
		private System.Windows.Forms.ColumnHeader colContent;
		private System.Windows.Forms.TextBox txtContent;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnExit;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Parameters are staged on dbc.SqlComm before each statement runs, so every path below
		/// clears them first and again afterwards, keeping one statement's values out of the next.
		/// </summary>
		private DBclass dbc=new DBclass();
		private string sqlstr="";
		/// <summary>
		/// The message being edited: it is matched as ID for the topic row and as MsgID for reply
		/// rows.
		/// </summary>
		private int msgid=0;

		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="sql">取主题及回复的查询语句</param>
		/// <param name="msgid">消息ID</param>
		public FrmMsgEdit(string sql,int msgid)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			sqlstr=sql;
			this.msgid=msgid;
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
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.colTime = new System.Windows.Forms.ColumnHeader();
			this.colContent = new System.Windows.Forms.ColumnHeader();
			this.txtContent = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvMsg
			// 
			this.lvMsg.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.colName,
				this.colType,
				this.colTime,
				this.colContent});
			this.lvMsg.FullRowSelect = true;
			this.lvMsg.HideSelection = false;
			this.lvMsg.Location = new System.Drawing.Point(11, 8);
			this.lvMsg.MultiSelect = false;
			this.lvMsg.Name = "lvMsg";
			this.lvMsg.Size = new System.Drawing.Size(458, 170);
			this.lvMsg.TabIndex = 0;
			this.lvMsg.View = System.Windows.Forms.View.Details;
			this.lvMsg.SelectedIndexChanged += new System.EventHandler(this.lvMsg_SelectedIndexChanged);
			// 
			// colName
			// 
			this.colName.Text = "人员";
			this.colName.Width = 60;
			// 
			// colType
			// 
			this.colType.Text = "类型";
			this.colType.Width = 40;
			// 
			// colTime
			// 
			this.colTime.Text = "时间";
			this.colTime.Width = 140;
			// 
			// colContent
			// 
			this.colContent.Text = "内容";
			this.colContent.Width = 210;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(11, 186);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(41, 12);
			this.label1.TabIndex = 4;
			this.label1.Text = "内容：";
			// 
			// txtContent
			// 
			this.txtContent.Location = new System.Drawing.Point(11, 203);
			this.txtContent.Multiline = true;
			this.txtContent.Name = "txtContent";
			this.txtContent.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtContent.Size = new System.Drawing.Size(458, 100);
			this.txtContent.TabIndex = 1;
			// 
			// btnSave
			// 
			this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnSave.Location = new System.Drawing.Point(315, 313);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(76, 21);
			this.btnSave.TabIndex = 2;
			this.btnSave.Text = "保存";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnExit
			// 
			this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnExit.Location = new System.Drawing.Point(393, 313);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(76, 21);
			this.btnExit.TabIndex = 3;
			this.btnExit.Text = "返回";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// FrmMsgEdit
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(480, 344);
			this.Controls.Add(this.lvMsg);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtContent);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnExit);
			this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmMsgEdit";
			this.ShowInTaskbar = false;
			this.Text = "编辑消息";
			this.Load += new System.EventHandler(this.FrmMsgEdit_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void FrmMsgEdit_Load(object sender, System.EventArgs e)
		{
			CIME.SetIme(this);
			LoadMsg();
		}

		/// <summary>
		/// 列出主题及回复
		/// </summary>
		private void LoadMsg()
		{
			// Clearing both controls first makes a reload after saving replace the rows instead of
			// appending duplicates, and drops text from the old selection.
			lvMsg.Items.Clear();
			txtContent.Text="";
			DataSet ds=new DataSet();
			dbc.FillDataSet(sqlstr,ds,"msg");
			foreach(DataRow dr in ds.Tables["msg"].Rows)
			{
				// Sub-item positions matter: index 1 holds the type that Save tests, and index 3
				// holds the content that the selection handler and Save read back.
				ListViewItem item=new ListViewItem(dr["name"].ToString());
				item.SubItems.Add(dr["type"].ToString());
				item.SubItems.Add(dr["time"].ToString());
				item.SubItems.Add(dr["Content"].ToString());
				lvMsg.Items.Add(item);
			}
		}

		private void lvMsg_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The event also fires when a selection is cleared; the count check skips that case
			// and leaves the text box as it was.
			if(lvMsg.SelectedItems.Count>0)
			{
				txtContent.Text=lvMsg.SelectedItems[0].SubItems[3].Text;
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			if(lvMsg.SelectedItems.Count<1)
			{
				MessageBox.Show("请选择要编辑的内容!!","提示:",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			if(txtContent.Text.Trim()=="")
			{
				MessageBox.Show("内容不能为空!!","提示:",MessageBoxButtons.OK,MessageBoxIcon.Error);
				txtContent.Focus();
				return;
			}
			ListViewItem item=lvMsg.SelectedItems[0];
			string strsql;
			try
			{
				dbc.SqlComm.Parameters.Clear();
				dbc.SqlComm.Parameters.AddWithValue("@Content",txtContent.Text.Trim());
				// The type column decides the table: the topic row is found by message ID alone,
				// while a reply is found by message, responder and its current text.
				if(item.SubItems[1].Text=="主题")
				{
					strsql="update MessageList set Content=@Content where ID=@ID";
					dbc.SqlComm.Parameters.AddWithValue("@ID",msgid);
				}
				else
				{
					strsql="update ResponseList set Content=@Content where MsgID=@MsgID";
					// The reply is identified by its text as displayed, so if one responder has
					// two replies with identical text, both match and both are updated.
					strsql=strsql+" and Response=@Response and Content=@OldContent";
					dbc.SqlComm.Parameters.AddWithValue("@MsgID",msgid);
					dbc.SqlComm.Parameters.AddWithValue("@Response",item.Text);
					dbc.SqlComm.Parameters.AddWithValue("@OldContent",item.SubItems[3].Text);
				}
				dbc.UpdateCommand(strsql);
				dbc.SqlComm.Parameters.Clear();
				// Reloading shows the saved text and also empties the text box, so the next save
				// needs a fresh selection.
				LoadMsg();
			}
			catch(Exception er)
			{
				// Cleared here too, so parameters staged before the failure do not reach the next
				// statement.
				dbc.SqlComm.Parameters.Clear();
				MessageBox.Show("保存发生错误!请重试"+er.Message,"提示：",
					MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
