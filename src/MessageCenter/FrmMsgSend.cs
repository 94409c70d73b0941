/*
 * Publishes a new message. On load, the operator name is read from temp.xml, the operator's InSide
 * value is looked up, and the department and person checklists are filled. Sending validates the
 * input and inserts the MessageList row, whose new ID comes back through SCOPE_IDENTITY. It then
 * inserts one MessageAccept row for each checked department and each checked person. The static
 * SendFlag is reset in the constructor and set true only after every insert succeeds, so the
 * caller can test it after the form closes. Reminder dates are stored as NULL unless 提醒 is ticked.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;

namespace MessageCenter
{
	/// <summary>
	/// 发布消息窗体
	/// </summary>
	public class FrmMsgSend : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cboType;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtContent;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckedListBox clbDept;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckedListBox clbPerson;
		private System.Windows.Forms.CheckBox chkNeedResponse;
		private System.Windows.Forms.CheckBox chkPrivate;
		private System.Windows.Forms.RadioButton rdoOpenCrop;
		private System.Windows.Forms.RadioButton rdoInside;
		private System.Windows.Forms.CheckBox chkRemind;
		private System.Windows.Forms.DateTimePicker dtpRemindDate;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.DateTimePicker dtpRemindDateEnd;
		private System.Windows.Forms.CheckBox chkShowBeforeRemind;
		private System.Windows.Forms.Button btnSend;
		private System.Windows.Forms.Button btnExit;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Login name read in Load; it is stored as the message's Send value.
		/// </summary>
		private string opname="";
		/// <summary>
		/// The operator's Person.InSide value, stored as InsideMsg; it stays empty when no Person
		/// row has this name.
		/// </summary>
		private string inside="";
		private DBclass dbc=new DBclass();
		/// <summary>
		/// 是否已发布消息
		/// </summary>
		public static bool SendFlag=false;

		public FrmMsgSend()
		{
			SendFlag=false;
			InitializeComponent();
			// Set after InitializeComponent because the items exist only then; index 2 is 普通, and
			// the index itself is what gets stored as Type.
			cboType.SelectedIndex=2;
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
			this.cboType = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtContent = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.clbDept = new System.Windows.Forms.CheckedListBox();
			this.label4 = new System.Windows.Forms.Label();
			this.clbPerson = new System.Windows.Forms.CheckedListBox();
			this.chkNeedResponse = new System.Windows.Forms.CheckBox();
			this.chkPrivate = new System.Windows.Forms.CheckBox();
			this.rdoOpenCrop = new System.Windows.Forms.RadioButton();
			this.rdoInside = new System.Windows.Forms.RadioButton();
			this.chkRemind = new System.Windows.Forms.CheckBox();
			this.dtpRemindDate = new System.Windows.Forms.DateTimePicker();
			this.label5 = new System.Windows.Forms.Label();
			this.dtpRemindDateEnd = new System.Windows.Forms.DateTimePicker();
			this.chkShowBeforeRemind = new System.Windows.Forms.CheckBox();
			this.btnSend = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(41, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "类型：";
			// 
			// cboType
			// 
			this.cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboType.Items.AddRange(new object[] {
			"紧急",
			"重要",
			"普通"});
			this.cboType.Location = new System.Drawing.Point(59, 8);
			this.cboType.Name = "cboType";
			this.cboType.Size = new System.Drawing.Size(100, 20);
			this.cboType.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 38);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(65, 12);
			this.label2.TabIndex = 2;
			this.label2.Text = "消息内容：";
			// 
			// txtContent
			// 
			this.txtContent.Location = new System.Drawing.Point(12, 56);
			this.txtContent.Multiline = true;
			this.txtContent.Name = "txtContent";
			this.txtContent.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtContent.Size = new System.Drawing.Size(436, 120);
			this.txtContent.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 184);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(65, 12);
			this.label3.TabIndex = 4;
			this.label3.Text = "接收部门：";
			// 
			// clbDept
			// 
			this.clbDept.CheckOnClick = true;
			this.clbDept.Location = new System.Drawing.Point(12, 200);
			this.clbDept.Name = "clbDept";
			this.clbDept.Size = new System.Drawing.Size(140, 116);
			this.clbDept.TabIndex = 5;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(162, 184);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(53, 12);
			this.label4.TabIndex = 6;
			this.label4.Text = "接收人：";
			// 
			// clbPerson
			// 
			this.clbPerson.CheckOnClick = true;
			this.clbPerson.Location = new System.Drawing.Point(162, 200);
			this.clbPerson.Name = "clbPerson";
			this.clbPerson.Size = new System.Drawing.Size(140, 116);
			this.clbPerson.TabIndex = 7;
			// 
			// chkNeedResponse
			// 
			this.chkNeedResponse.AutoSize = true;
			this.chkNeedResponse.Location = new System.Drawing.Point(318, 202);
			this.chkNeedResponse.Name = "chkNeedResponse";
			this.chkNeedResponse.Size = new System.Drawing.Size(72, 16);
			this.chkNeedResponse.TabIndex = 8;
			this.chkNeedResponse.Text = "需要回复";
			// 
			// chkPrivate
			// 
			this.chkPrivate.AutoSize = true;
			this.chkPrivate.Location = new System.Drawing.Point(318, 226);
			this.chkPrivate.Name = "chkPrivate";
			this.chkPrivate.Size = new System.Drawing.Size(48, 16);
			this.chkPrivate.TabIndex = 9;
			this.chkPrivate.Text = "私有";
			// 
			// rdoOpenCrop
			// 
			this.rdoOpenCrop.AutoSize = true;
			this.rdoOpenCrop.Checked = true;
			this.rdoOpenCrop.Location = new System.Drawing.Point(318, 250);
			this.rdoOpenCrop.Name = "rdoOpenCrop";
			this.rdoOpenCrop.Size = new System.Drawing.Size(59, 16);
			this.rdoOpenCrop.TabIndex = 10;
			this.rdoOpenCrop.Text = "全公司";
			// 
			// rdoInside
			// 
			this.rdoInside.AutoSize = true;
			this.rdoInside.Location = new System.Drawing.Point(318, 274);
			this.rdoInside.Name = "rdoInside";
			this.rdoInside.Size = new System.Drawing.Size(95, 16);
			this.rdoInside.TabIndex = 11;
			this.rdoInside.Text = "仅本部门组";
			// 
			// chkRemind
			// 
			this.chkRemind.AutoSize = true;
			this.chkRemind.Location = new System.Drawing.Point(12, 330);
			this.chkRemind.Name = "chkRemind";
			this.chkRemind.Size = new System.Drawing.Size(48, 16);
			this.chkRemind.TabIndex = 12;
			this.chkRemind.Text = "提醒";
			// 
			// dtpRemindDate
			// 
			this.dtpRemindDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpRemindDate.Location = new System.Drawing.Point(66, 327);
			this.dtpRemindDate.Name = "dtpRemindDate";
			this.dtpRemindDate.Size = new System.Drawing.Size(100, 21);
			this.dtpRemindDate.TabIndex = 13;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(172, 331);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(17, 12);
			this.label5.TabIndex = 14;
			this.label5.Text = "至";
			// 
			// dtpRemindDateEnd
			// 
			this.dtpRemindDateEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpRemindDateEnd.Location = new System.Drawing.Point(195, 327);
			this.dtpRemindDateEnd.Name = "dtpRemindDateEnd";
			this.dtpRemindDateEnd.Size = new System.Drawing.Size(100, 21);
			this.dtpRemindDateEnd.TabIndex = 15;
			// 
			// chkShowBeforeRemind
			// 
			this.chkShowBeforeRemind.AutoSize = true;
			this.chkShowBeforeRemind.Location = new System.Drawing.Point(318, 330);
			this.chkShowBeforeRemind.Name = "chkShowBeforeRemind";
			this.chkShowBeforeRemind.Size = new System.Drawing.Size(96, 16);
			this.chkShowBeforeRemind.TabIndex = 16;
			this.chkShowBeforeRemind.Text = "提醒日前显示";
			// 
			// btnSend
			// 
			this.btnSend.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnSend.Location = new System.Drawing.Point(290, 364);
			this.btnSend.Name = "btnSend";
			this.btnSend.Size = new System.Drawing.Size(76, 21);
			this.btnSend.TabIndex = 17;
			this.btnSend.Text = "发布";
			this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
			// 
			// btnExit
			// 
			this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnExit.Location = new System.Drawing.Point(372, 364);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(76, 21);
			this.btnExit.TabIndex = 18;
			this.btnExit.Text = "返回";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// FrmMsgSend
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(460, 398);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cboType);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtContent);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.clbDept);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.clbPerson);
			this.Controls.Add(this.chkNeedResponse);
			this.Controls.Add(this.chkPrivate);
			this.Controls.Add(this.rdoOpenCrop);
			this.Controls.Add(this.rdoInside);
			this.Controls.Add(this.chkRemind);
			this.Controls.Add(this.dtpRemindDate);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.dtpRemindDateEnd);
			this.Controls.Add(this.chkShowBeforeRemind);
			this.Controls.Add(this.btnSend);
			this.Controls.Add(this.btnExit);
			this.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmMsgSend";
			this.ShowInTaskbar = false;
			this.Text = "发布消息";
			this.Load += new System.EventHandler(this.FrmMsgSend_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void FrmMsgSend_Load(object sender, System.EventArgs e)
		{
			CIME.SetIme(this);
			XmlDocument xmldoc=new XmlDocument();
			// The path is relative, so temp.xml is resolved against the process's current
			// directory.
			xmldoc.Load("temp.xml");
			XmlNode nodez=xmldoc.SelectSingleNode("Temp/Login/Name");
			opname=nodez.InnerText.Trim();
			dbc.SqlComm.Parameters.Clear();
			dbc.SqlComm.Parameters.AddWithValue("@Name",opname);
			object obj=dbc.GetSingleValue("select InSide from Person where Name=@Name");
			dbc.SqlComm.Parameters.Clear();
			if(obj!=null)
			{
				inside=obj.ToString();
			}
			DataSet ds=new DataSet();
			// Both lists come from Person: departments deduplicated with distinct, names sorted,
			// each in its own table of the same DataSet.
			dbc.FillDataSet("select distinct Dept from Person order by Dept",ds,"dept");
			dbc.FillDataSet("select Name from Person order by Name",ds,"person");
			foreach(DataRow dr in ds.Tables["dept"].Rows)
			{
				clbDept.Items.Add(dr["Dept"].ToString());
			}
			foreach(DataRow dr in ds.Tables["person"].Rows)
			{
				clbPerson.Items.Add(dr["Name"].ToString());
			}
		}

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// 发布消息
		/// </summary>
		private void btnSend_Click(object sender, System.EventArgs e)
		{
			if(txtContent.Text.Trim()=="")
			{
				MessageBox.Show("消息内容不能为空!!","提示:",MessageBoxButtons.OK,MessageBoxIcon.Error);
				txtContent.Focus();
				return;
			}
			// Either list may be empty, but not both.
			if(clbDept.CheckedItems.Count+clbPerson.CheckedItems.Count==0)
			{
				MessageBox.Show("请选择接收人!!","提示:",MessageBoxButtons.OK,MessageBoxIcon.Error);
				clbDept.Focus();
				return;
			}
			// DBNull.Value makes AddWithValue send SQL NULL for both dates when no reminder is
			// set; ShowBeforeRemind then defaults to "1".
			object remindDate=DBNull.Value;
			object remindDateEnd=DBNull.Value;
			string showBefore="1";
			if(chkRemind.Checked)
			{
				// Dates are sent as yyyy-MM-dd strings and only the day part of each picker is
				// kept.
				remindDate=dtpRemindDate.Value.ToString("yyyy-MM-dd");
				remindDateEnd=dtpRemindDateEnd.Value.ToString("yyyy-MM-dd");
				showBefore=chkShowBeforeRemind.Checked?"1":"0";
			}
			try
			{
				// The batch ends with select SCOPE_IDENTITY(), so GetSingleValue returns the
				// identity generated by this insert, which Convert.ToInt32 turns into the ID for
				// the receiver rows.
				string strsql="insert into MessageList (Type,Content,Send,IsPrivate,NeedResponse,RemindDate,RemindDateEnd,ShowBeforeRemind,OpenCrop,InsideMsg)"
					+"values(@Type,@Content,@Send,@IsPrivate,@NeedResponse,@RemindDate,@RemindDateEnd,@ShowBeforeRemind,@OpenCrop,@InsideMsg);select SCOPE_IDENTITY()";
				dbc.SqlComm.Parameters.Clear();
				// The stored code is the list position: 0 紧急, 1 重要, 2 普通, the same mapping
				// FrmRemind uses when displaying.
				dbc.SqlComm.Parameters.AddWithValue("@Type",cboType.SelectedIndex.ToString());
				dbc.SqlComm.Parameters.AddWithValue("@Content",txtContent.Text.Trim());
				dbc.SqlComm.Parameters.AddWithValue("@Send",opname);
				dbc.SqlComm.Parameters.AddWithValue("@IsPrivate",chkPrivate.Checked?"1":"0");
				dbc.SqlComm.Parameters.AddWithValue("@NeedResponse",chkNeedResponse.Checked?"1":"0");
				dbc.SqlComm.Parameters.AddWithValue("@RemindDate",remindDate);
				dbc.SqlComm.Parameters.AddWithValue("@RemindDateEnd",remindDateEnd);
				dbc.SqlComm.Parameters.AddWithValue("@ShowBeforeRemind",showBefore);
				// "1" when 全公司 is chosen, "0" for 仅本部门组; the two radio buttons are exclusive, so
				// one value always applies.
				dbc.SqlComm.Parameters.AddWithValue("@OpenCrop",rdoOpenCrop.Checked?"1":"0");
				dbc.SqlComm.Parameters.AddWithValue("@InsideMsg",inside);
				int id=Convert.ToInt32(dbc.GetSingleValue(strsql));
				// Department names and person names go into the same Accept column; a name checked
				// in both lists gets two rows.
				InsertAccept(id,clbDept.CheckedItems,remindDate,remindDateEnd,showBefore);
				InsertAccept(id,clbPerson.CheckedItems,remindDate,remindDateEnd,showBefore);
				dbc.SqlComm.Parameters.Clear();
				// Reached only when every insert succeeded; if a receiver insert throws, the
				// MessageList row is already written and SendFlag stays false.
				SendFlag=true;
				this.Close();
			}
			catch(Exception er)
			{
				MessageBox.Show("发布发生错误!请重试"+er.Message,"提示：",
					MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// 写入消息接收人
		/// </summary>
		private void InsertAccept(int id,CheckedListBox.CheckedItemCollection items,object rd,object rde,string sb)
		{
			// The same statement runs once per checked item, with parameters rebuilt each time;
			// IsRemind "0" marks the reminder as not yet acknowledged, which FrmRemind later sets
			// to '1'.
			string strsql="insert into MessageAccept (ID,Accept,IsRemind,RemindDate,RemindDateEnd,ShowBeforeRemind)"
				+"values(@ID,@Accept,@IsRemind,@RemindDate,@RemindDateEnd,@ShowBeforeRemind)";
			foreach(object item in items)
			{
				dbc.SqlComm.Parameters.Clear();
				dbc.SqlComm.Parameters.AddWithValue("@ID",id);
				dbc.SqlComm.Parameters.AddWithValue("@Accept",item.ToString());
				dbc.SqlComm.Parameters.AddWithValue("@IsRemind","0");
				dbc.SqlComm.Parameters.AddWithValue("@RemindDate",rd);
				dbc.SqlComm.Parameters.AddWithValue("@RemindDateEnd",rde);
				dbc.SqlComm.Parameters.AddWithValue("@ShowBeforeRemind",sb);
				dbc.UpdateCommand(strsql);
			}
		}
	}
}
