namespace MessageCenter
{
    partial class FrmMsgCenter
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMsgCenter));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tvMsg = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.palMsg = new System.Windows.Forms.Panel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.btnResponse = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.btnSend = new System.Windows.Forms.Button();
            this.btnQuery = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.chkOnlyMe = new System.Windows.Forms.CheckBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(-3, 32);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tvMsg);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.AutoScroll = true;
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Panel2.Controls.Add(this.palMsg);
            this.splitContainer1.Size = new System.Drawing.Size(609, 201);
            this.splitContainer1.SplitterDistance = 219;
            this.splitContainer1.SplitterWidth = 2;
            this.splitContainer1.TabIndex = 238;
            // 
            // tvMsg
            // 
            this.tvMsg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvMsg.ImageIndex = 0;
            this.tvMsg.ImageList = this.imageList1;
            this.tvMsg.ItemHeight = 20;
            this.tvMsg.Location = new System.Drawing.Point(5, 3);
            this.tvMsg.Name = "tvMsg";
            this.tvMsg.SelectedImageIndex = 0;
            this.tvMsg.ShowNodeToolTips = true;
            this.tvMsg.Size = new System.Drawing.Size(212, 195);
            this.tvMsg.TabIndex = 0;
            this.tvMsg.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tvMsg_AfterCollapse);
            this.tvMsg.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvMsg_AfterSelect);
            this.tvMsg.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tvMsg_AfterExpand);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "MSO.DLL[68].ico");
            this.imageList1.Images.SetKeyName(1, "MSO.DLL[67].ico");
            this.imageList1.Images.SetKeyName(2, "AWFXEX324.ico[0].ico");
            this.imageList1.Images.SetKeyName(3, "AWFXEX323.ico[0].ico");
            this.imageList1.Images.SetKeyName(4, "PENCIL7.ICO");
            // 
            // palMsg
            // 
            this.palMsg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.palMsg.AutoScroll = true;
            this.palMsg.BackColor = System.Drawing.SystemColors.Window;
            this.palMsg.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.palMsg.Location = new System.Drawing.Point(1, 3);
            this.palMsg.Name = "palMsg";
            this.palMsg.Size = new System.Drawing.Size(384, 195);
            this.palMsg.TabIndex = 0;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // btnResponse
            // 
            this.btnResponse.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnResponse.Location = new System.Drawing.Point(135, 6);
            this.btnResponse.Name = "btnResponse";
            this.btnResponse.Size = new System.Drawing.Size(64, 23);
            this.btnResponse.TabIndex = 247;
            this.btnResponse.Text = "回复";
            this.btnResponse.UseVisualStyleBackColor = true;
            this.btnResponse.Click += new System.EventHandler(this.btnResponse_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnRefresh.Location = new System.Drawing.Point(5, 6);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(64, 23);
            this.btnRefresh.TabIndex = 246;
            this.btnRefresh.Text = "刷新";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnSend
            // 
            this.btnSend.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnSend.Location = new System.Drawing.Point(70, 6);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(64, 23);
            this.btnSend.TabIndex = 245;
            this.btnSend.Text = "发布";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // btnQuery
            // 
            this.btnQuery.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnQuery.Location = new System.Drawing.Point(200, 6);
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.Size = new System.Drawing.Size(64, 23);
            this.btnQuery.TabIndex = 244;
            this.btnQuery.Text = "查询";
            this.btnQuery.UseVisualStyleBackColor = true;
            this.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnEdit.Location = new System.Drawing.Point(265, 6);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(64, 23);
            this.btnEdit.TabIndex = 248;
            this.btnEdit.Text = "编辑";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Visible = false;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // timer2
            // 
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // chkOnlyMe
            // 
            this.chkOnlyMe.AutoSize = true;
            this.chkOnlyMe.Location = new System.Drawing.Point(523, 10);
            this.chkOnlyMe.Name = "chkOnlyMe";
            this.chkOnlyMe.Size = new System.Drawing.Size(72, 16);
            this.chkOnlyMe.TabIndex = 249;
            this.chkOnlyMe.Text = "只看本人";
            this.chkOnlyMe.UseVisualStyleBackColor = true;
            this.chkOnlyMe.CheckedChanged += new System.EventHandler(this.chkOnlyMe_CheckedChanged);
            // 
            // FrmMsgCenter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(607, 234);
            this.Controls.Add(this.chkOnlyMe);
            this.Controls.Add(this.btnEdit);
            this.Controls.Add(this.btnResponse);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.btnQuery);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmMsgCenter";
            this.Text = "信息交流系统";
            this.Load += new System.EventHandler(this.FrmMsgCenter_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
