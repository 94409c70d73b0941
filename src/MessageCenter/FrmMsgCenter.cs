/*
 * Shows a message board with two views of the same data: a tree of up to 100 messages, each with
 * its responses as child nodes, and a panel that stacks the selected message, its reminder and its
 * responses as controls. Init reads the login name from temp.xml, loads that person's department
 * and visibility settings, and builds a SQL filter with CManMsg.GetMsgInfo before the first
 * refresh. Each refresh builds a query, and RefreshMsg1 rebuilds the tree and then calls
 * tvMsg_AfterSelect on the first node, so AddChild fills the panel. Read state comes from
 * MessageRead and MessageList and is shown through image indexes 0 to 3, and responses use image
 * 4. A one-second timer advances timeNum, which triggers the reminder check and the periodic
 * refresh; sending and querying reset it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Threading;
using System.Xml;

namespace MessageCenter
{
    public partial class FrmMsgCenter : Form
    {
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView tvMsg;
        private System.Windows.Forms.ImageList imageList1;
        private IContainer components;
        private System.Windows.Forms.Timer timer1;
        private Panel palMsg;
        private Button btnResponse;
        private Button btnRefresh;
        private Button btnSend;
        private Button btnQuery;
        private Button btnEdit;
        private System.Windows.Forms.Timer timer2;
        private CheckBox chkOnlyMe;
        /// <summary>
        /// Shared database helper for every query here. FillDataSet fills a DataTable with the
        /// given name, and callers then read it from the DataSet by that name.
        /// </summary>
        private DBclass dbc = new DBclass();
        private MsgMain CurrentMainMsg;
        /// <summary>
        /// Login name read from temp.xml. Every read-state query uses it, and it is also the sender
        /// and recipient filter in the only-me list.
        /// </summary>
        private string opname = "";
        private string Dept = "";
        /// <summary>
        /// Person setting; the value "1" makes the edit button visible in Init. InSide is only
        /// passed on to the query form.
        /// </summary>
        private string SeeRegion = "";
        private string InSide = "";
        /// <summary>
        /// Seconds elapsed since the last reset, advanced by timer1. Its value decides when the
        /// reminder check and the auto refresh run.
        /// </summary>
        private int timeNum = 0;
        /// <summary>
        /// SQL fragment appended right after "where 1=1" in the unfiltered list query, so it must
        /// be empty or start with a connector such as "and".
        /// </summary>
        private string PurviewString = "";

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal; for example,
            // a'b becomes a''b. Null stays null and concatenates as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds the tree from a query that returns ID, Type and Content, and then expands the
        /// first node. Its read check has no ReNo filter, and it does not select a node, so the
        /// panel is left unchanged.
        /// </summary>
        private void RefreshMsg(string sql)
        {
            // The tree must be empty here because the loop addresses the new node as Nodes[i],
            // which matches row i only when nodes are appended from index 0.
            tvMsg.Nodes.Clear();
            string msgid = "";
            DataSet msgds = new DataSet();
            dbc.FillDataSet(sql, msgds, "msg");
            DataTable dt = msgds.Tables["msg"];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                tvMsg.Nodes.Add(dt.Rows[i]["Content"].ToString());
                tvMsg.Nodes[i].ImageIndex = 0;
                tvMsg.Nodes[i].SelectedImageIndex = 1;
                // The message ID is stored as a string in Tag. Response child nodes get no Tag,
                // and AddChild relies on that to tell the two kinds of node apart.
                tvMsg.Nodes[i].Tag = dt.Rows[i]["ID"].ToString();
                msgid = dt.Rows[i]["ID"].ToString();
                // Type 0 is shown red, 1 orange and 2 steel blue; any other value keeps the
                // default colour.
                switch (dt.Rows[i]["Type"].ToString() )
                {
                    case "0":
                        tvMsg.Nodes[i].ForeColor = Color.Red;
                        break;
                    case "1":
                        tvMsg.Nodes[i].ForeColor = Color.Orange;
                        break;
                    case "2":
                        tvMsg.Nodes[i].ForeColor = Color.SteelBlue;
                        break;
                }
                //判断消息节点是否已阅读
                string sqlstr = "select Name from MessageRead where ID=" + msgid;
                sqlstr += " and Name='" + SqlText(opname) + "'";
                sqlstr += " union select Name=Send from MessageList where ID=" + msgid;
                sqlstr += "   and Send='" + SqlText(opname) + "'";
                // The union returns a row when the user has a MessageRead entry for the message or
                // is its sender, so the user's own messages always show as read. A null result
                // selects the unread icons 0 and 1; anything else selects 2 and 3.
                object obj = dbc.GetSingleValue(sqlstr);
                if (obj == null)
                {
                    tvMsg.Nodes[i].ImageIndex = 0;
                    tvMsg.Nodes[i].SelectedImageIndex = 1;
                }
                else
                {
                    tvMsg.Nodes[i].ImageIndex = 2;
                    tvMsg.Nodes[i].SelectedImageIndex = 3;
                }
                sqlstr = "select ResponseTime,Content from ResponseList where MsgID="
                    + msgid + " order by ResponseTime";
                DataSet responseds = new DataSet();
                // Responses are loaded oldest first and each becomes a child node with image 4 for
                // both states.
                dbc.FillDataSet(sqlstr, responseds, "remsg");
               for(int j=0; j<responseds.Tables["remsg"].Rows.Count; j++)
               {
                    TreeNode ResponseNode = new TreeNode(responseds.Tables["remsg"].Rows[j]["Content"].ToString());
                    tvMsg.Nodes[i].Nodes.Add(ResponseNode);
                    ResponseNode.ImageIndex = 4;
                    ResponseNode.SelectedImageIndex = 4;
               }
            }
            if (tvMsg.Nodes.Count > 0)
            {
                tvMsg.Nodes[0].Expand();
            }
        }

        /// <summary>
        /// Same rebuild as the single-argument overload, except that it expands the caller's node
        /// instead of the first node, and only when the query returned at least one row.
        /// </summary>
        private void RefreshMsg(string sql, TreeNode node)
        {
            tvMsg.Nodes.Clear();
            string msgid = "";
            DataSet msgds = new DataSet();
            dbc.FillDataSet(sql, msgds, "msg");
            DataTable dt = msgds.Tables["msg"];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                tvMsg.Nodes.Add(dt.Rows[i]["Content"].ToString());
                tvMsg.Nodes[i].ImageIndex = 0;
                tvMsg.Nodes[i].SelectedImageIndex = 1;
                tvMsg.Nodes[i].Tag = dt.Rows[i]["ID"].ToString();
                msgid = dt.Rows[i]["ID"].ToString();
                switch (dt.Rows[i]["Type"].ToString())
                {
                    case "0":
                        tvMsg.Nodes[i].ForeColor = Color.Red;
                        break;
                    case "1":
                        tvMsg.Nodes[i].ForeColor = Color.Orange;
                        break;
                    case "2":
                        tvMsg.Nodes[i].ForeColor = Color.SteelBlue;
                        break;
                }
                //判断消息节点是否已阅读
                string sqlstr = "select Name from MessageRead where ID=" + msgid;
                sqlstr += " and Name='" + SqlText(opname) + "'";
                sqlstr += " union select Name=Send from MessageList where ID=" + msgid;
                sqlstr += "   and Send='" + SqlText(opname) + "'";
                object obj = dbc.GetSingleValue(sqlstr);
                if (obj == null)
                {
                    tvMsg.Nodes[i].ImageIndex = 0;
                    tvMsg.Nodes[i].SelectedImageIndex = 1;
                }
                else
                {
                    tvMsg.Nodes[i].ImageIndex = 2;
                    tvMsg.Nodes[i].SelectedImageIndex = 3;
                }
                sqlstr = "select ResponseTime,Content from ResponseList where MsgID="
                    + msgid + " order by ResponseTime";
                DataSet responseds = new DataSet();
                dbc.FillDataSet(sqlstr, responseds, "remsg");
                for (int j = 0; j < responseds.Tables["remsg"].Rows.Count; j++)
                {
                    TreeNode ResponseNode = new TreeNode(responseds.Tables["remsg"].Rows[j]["Content"].ToString());
                    tvMsg.Nodes[i].Nodes.Add(ResponseNode);
                    ResponseNode.ImageIndex = 4;
                    ResponseNode.SelectedImageIndex = 4;
                }
            }
            if (tvMsg.Nodes.Count > 0)
            {
                node.Expand();
            }
        }

        /// <summary>
        /// 添加相应消息子节点
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="Child"></param>
        /// <param name="ID"></param>
        /// <param name="ReadType"></param>
        private void AddSubNode(TreeView parent, TreeNode Child, 
            string ID, string ReadType)
        {
            // Adds one message node to the root of the given view and styles it the way
            // RefreshMsg1 does. Its read check counts rows from FillDataSet instead of testing a
            // single value for null.
            parent.Nodes.Add(Child);
            Child.ImageIndex = 0;
            Child.SelectedImageIndex = 1;
            Child.Tag = ID;
            switch (ReadType)
            {
                case "0":
                    Child.ForeColor = Color.Red;
                    break;
                case "1":
                    Child.ForeColor = Color.Orange;
                    break;
                case "2":
                    Child.ForeColor = Color.SteelBlue;
                    break;
            }
            //判断消息节点是否已阅读
            string sqlstr = "select Name from MessageRead where ID=" + ID;
            // "ReNo is null" limits the check to reads of the message itself. MessageRead rows
            // that carry a ReNo record reads of a single response, as AddChild's per-response
            // query shows.
            sqlstr += " and Name='" + SqlText(opname) + "' and (ReNo is null)";
            sqlstr += " union select Name=Send from MessageList where ID=" + ID;
            sqlstr += "   and Send='" + SqlText(opname) + "'";
            DataSet readds = new DataSet();
            dbc.FillDataSet(sqlstr, readds, "readlist");
            if (readds.Tables["readlist"].Rows.Count < 1)
            {
                Child.ImageIndex = 0;
                Child.SelectedImageIndex = 1;
            }
            else
            {
                Child.ImageIndex = 2;
                Child.SelectedImageIndex = 3;
            }
            //添加消息回复节点
            sqlstr = "select ResponseTime,Content from ResponseList where MsgID="
                + ID + " order by ResponseTime";
            DataSet responseds = new DataSet();
            dbc.FillDataSet(sqlstr, responseds, "remsg");
            for (int j = 0; j < responseds.Tables["remsg"].Rows.Count; j++)
            {
                TreeNode ResponseNode = new TreeNode(responseds.Tables["remsg"].Rows[j]["Content"].ToString());
                Child.Nodes.Add(ResponseNode);
                ResponseNode.ImageIndex = 4;
                ResponseNode.SelectedImageIndex = 4;
            }
        }

        /// <summary>
        /// 刷新消息列表
        /// </summary>
        /// <param name="sql"></param>
        private void RefreshMsg1(string sql)
        {
            // Rebuilds the tree, used by both the refresh and the query paths. The query must
            // return ID, Type and Content columns.
            tvMsg.Nodes.Clear();
            string msgid = "";
            DataSet msgds = new DataSet();
            dbc.FillDataSet(sql, msgds, "msg");
            DataTable dt = msgds.Tables["msg"];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                tvMsg.Nodes.Add(dt.Rows[i]["Content"].ToString());
                tvMsg.Nodes[i].ImageIndex = 0;
                tvMsg.Nodes[i].SelectedImageIndex = 1;
                tvMsg.Nodes[i].Tag = dt.Rows[i]["ID"].ToString();
                msgid = dt.Rows[i]["ID"].ToString();
                switch (dt.Rows[i]["Type"].ToString())
                {
                    case "0":
                        tvMsg.Nodes[i].ForeColor = Color.Red;
                        break;
                    case "1":
                        tvMsg.Nodes[i].ForeColor = Color.Orange;
                        break;
                    case "2":
                        tvMsg.Nodes[i].ForeColor = Color.SteelBlue;
                        break;
                }
                //判断消息节点是否已阅读
                string sqlstr = "select Name from MessageRead where ID=" + msgid;
                // Unlike RefreshMsg and IsReadMsg, this check counts only reads of the main
                // message, so reading a response alone leaves the node marked unread.
                sqlstr += " and Name='" + SqlText(opname) + "' and (ReNo is null)";
                sqlstr += " union select Name=Send from MessageList where ID=" + msgid;
                sqlstr += "   and Send='" + SqlText(opname) + "'";
                object obj = dbc.GetSingleValue(sqlstr);
                if (obj == null)
                {
                    tvMsg.Nodes[i].ImageIndex = 0;
                    tvMsg.Nodes[i].SelectedImageIndex = 1;
                }
                else
                {
                    tvMsg.Nodes[i].ImageIndex = 2;
                    tvMsg.Nodes[i].SelectedImageIndex = 3;
                }
                //添加消息回复节点
                sqlstr = "select ResponseTime,Content from ResponseList where MsgID="
                    + msgid + " order by ResponseTime";
                DataSet responseds = new DataSet();
                dbc.FillDataSet(sqlstr, responseds, "remsg");
                for (int j = 0; j < responseds.Tables["remsg"].Rows.Count; j++)
                {
                    TreeNode ResponseNode = new TreeNode(responseds.Tables["remsg"].Rows[j]["Content"].ToString());
                    tvMsg.Nodes[i].Nodes.Add(ResponseNode);
                    ResponseNode.ImageIndex = 4;
                    ResponseNode.SelectedImageIndex = 4;
                }
            }
            if (tvMsg.Nodes.Count > 0)
            {
                tvMsg.Nodes[0].Expand();
                // Calls the select handler directly so the panel shows the first message. This
                // does not change tvMsg.SelectedNode. When no rows come back, the panel stays as
                // the caller left it, and both callers clear it first.
                tvMsg_AfterSelect(null, new TreeViewEventArgs(tvMsg.Nodes[0]));
            }
        }
        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="selectNode"></param>
        private delegate void LoadMsg(Panel parent, TreeNode selectNode);
        /// <summary>
        /// Fills the panel for a message node or for one of its response nodes. With DockStyle.Top,
        /// a control added later docks above earlier ones. Responses are added newest first, then
        /// the reminder, then the main message, so the panel reads top to bottom as: main message,
        /// reminder, oldest response … newest response.
        /// </summary>
        private void AddChild(Panel parent,TreeNode selectNode)
        {
            string msgid = "";
            //判断从哪点开始
            if (selectNode.Tag == null)
            {
                // A response node has no Tag, so the message ID comes from its parent message
                // node.
                msgid = selectNode.Parent.Tag.ToString();
            }
            else
            {
                msgid = selectNode.Tag.ToString();
            }
            parent.Controls.Clear();
            // Collects the names that have read the main message and joins them with commas. For
            // example, rows A and B give "A,B," and the trim below leaves "A,B", which is appended
            // after a newline to the content as a read-by label.
            string MsgReadSql = "select hasread=Name from MessageRead where ID="+msgid+" and ReNo is Null";
            string MsgReadT="";
            DataSet MsgReadds = new DataSet();
            dbc.FillDataSet(MsgReadSql ,MsgReadds ,"msgread");
            for (int i = 0;i < MsgReadds.Tables["msgread"].Rows.Count;i++)
            {
                MsgReadT = MsgReadT + MsgReadds.Tables["msgread"].Rows[i]["hasread"].ToString() + ",";
            }
            if(MsgReadT != "")
            {
                MsgReadT=MsgReadT.Substring(0,MsgReadT.Length-1) ;
            }
            //查询消息内容
            string sqlstr = "select * from MessageList where ID=" + msgid;
            string resql = "select * from ResponseList where MsgID=" + msgid +
                " order by ResponseTime desc";
            string acsql = "select * from MessageAccept where ID=" + msgid ;
            string rpsql = " select Accept from MessageAccept where ID=" + msgid
                 + " and IsRemind !='0'";
            DataSet ds = new DataSet();
            dbc.FillDataSet(sqlstr, ds, "msg");
            dbc.FillDataSet(resql, ds, "remsg");
            dbc.FillDataSet(acsql, ds, "accept");
            DataTable dt = ds.Tables["msg"];
            MsgRemind msgrem = null;
            // Assumes the message row exists. A reminder block is built only when RemindDate is
            // not empty. Its first ten characters are taken, so the stored value must be at least
            // that long. When RemindDateEnd is also set, it is joined to the start with a
            // full-width tilde.
            if (dt.Rows[0]["RemindDate"].ToString() != "")
            {
                string RDate = dt.Rows[0]["RemindDate"].ToString().Substring(0,10);
                msgrem = new MsgRemind(Convert.ToInt32(msgid));
                if (dt.Rows[0]["RemindDateEnd"].ToString() != "")
                {
                    RDate = RDate + "～" + dt.Rows[0]["RemindDateEnd"].ToString();
                }
                msgrem.RemindDate = RDate;
            }
            // Created with the current user. It also becomes CurrentMainMsg for this display.
            MsgMain msgm = new MsgMain(Convert.ToInt32(msgid), opname);
            CurrentMainMsg = msgm;
            if (dt.Rows[0]["IsPrivate"].ToString() == "1")
            {
                msgm.IsPrivate = true;
            }
            msgm.Send = dt.Rows[0]["Send"].ToString();
            msgm.SendTime = dt.Rows[0]["SendTime"].ToString();
            // Only a stored "1" shows as yes; every other value, including empty, shows as no.
            if (dt.Rows[0]["NeedResponse"].ToString() == "1")
            {
                msgm.NeedResponse = "是";
            }
            else
            {
                msgm.NeedResponse = "否";
            }
            if (MsgReadT != "")
            {
                msgm.Content = dt.Rows[0]["Content"].ToString().Trim() + "\n(已阅读："+MsgReadT+")";
            }
            else
            {
                msgm.Content = dt.Rows[0]["Content"].ToString().Trim();
            }
            dt = ds.Tables["accept"];
            string acpst = "";
            string remindst = "";
            // Every recipient goes into acpst. Only rows whose IsRemind is not "0" go into
            // remindst, and an IsRemind value longer than one character is appended straight after
            // the name. For example, rows (X,"0"), (Y,"1") and (Z,"ab") give acpst "X,Y,Z" and
            // remindst "Y,Zab".
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                acpst = acpst + dt.Rows[i]["Accept"].ToString() + ",";
                if (dt.Rows[i]["IsRemind"].ToString() != "0")
                {
                    string isremind = dt.Rows[i]["IsRemind"].ToString();
                    if (isremind.Length > 1)
                    {
                        remindst = remindst + dt.Rows[i]["Accept"].ToString() + isremind + ",";
                    }
                    else
                    {
                        remindst = remindst + dt.Rows[i]["Accept"].ToString() +  ",";
                    }
                }
            }
            if (acpst != "") acpst = acpst.Substring(0, acpst.Length - 1);
            msgm.Accept = acpst;
            if (remindst != "") remindst = remindst.Substring(0, remindst.Length - 1);
            dt = ds.Tables["remsg"];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                int ID=Convert.ToInt32(msgid);
                // ReNo identifies the response within the message and is used to look up who has
                // read that response.
                int reno=Convert.ToInt32(dt.Rows[i]["ReNo"]);

                //查询回复标签阅读情况
                string sql1 = "select Reread=Name from MessageRead where ID=" + msgid + " and ReNo=" + reno.ToString() ;
                string rnl = "";
                DataSet rnds = new DataSet();
                dbc.FillDataSet(sql1, rnds, "msgread");
                for (int k = 0; k < rnds.Tables["msgread"].Rows.Count; k++)
                {
                    rnl = rnl + rnds.Tables["msgread"].Rows[k]["Reread"].ToString() + ",";
                }
                if (rnl != "")
                {
                    rnl = rnl.Substring(0, rnl.Length - 1);
                }
                // The response control is created with the message ID, the response number and the
                // current user. Setting Parent adds it to the panel.
                MsgResponse msgr = new MsgResponse(ID,reno,opname);
                msgr.Response = dt.Rows[i]["Response"].ToString();
                msgr.ResponseTime = dt.Rows[i]["ResponseTime"].ToString();
                if (rnl != "")
                {
                    msgr.Content = dt.Rows[i]["Content"].ToString().Trim()+"\n(已阅读："+rnl+")";
                }
                else
                {
                    msgr.Content = dt.Rows[i]["Content"].ToString().Trim();
                }
                msgr.Parent=parent;
                msgr.Dock=DockStyle.Top ;
            }
            // The reminder control goes into the panel only when the message has a RemindDate.
            if (msgrem != null)
            {
                msgrem.Remind = remindst;
                msgrem.Parent = parent;
                msgrem.Dock = DockStyle.Top;
            }
            msgm.Parent=parent;
            msgm.Dock=DockStyle.Top;
            // For a message node, its response children are rebuilt from the database so the tree
            // shows responses added since the last refresh. For a response node, the tree is left
            // as it is.
            if (selectNode.Tag != null)
            {
                sqlstr = "select ResponseTime,Content from ResponseList where MsgID="
                    + msgid + " order by ResponseTime";
                DataSet responseds = new DataSet();
                dbc.FillDataSet(sqlstr, responseds, "remsg");
                selectNode.Nodes.Clear();
                for (int j = 0; j < responseds.Tables["remsg"].Rows.Count; j++)
                {
                    TreeNode ResponseNode = new TreeNode(responseds.Tables["remsg"].Rows[j]["Content"].ToString());
                    selectNode.Nodes.Add(ResponseNode);
                    ResponseNode.ImageIndex = 4;
                    ResponseNode.SelectedImageIndex = 4;
                }
            }
        }

        /// <summary>
        /// 显示选中的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvMsg_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Also called directly with a null sender from RefreshMsg1 and btnResponse_Click.
            AddChild(palMsg, e.Node);
            tvMsg.Invalidate();
        }

        
        public FrmMsgCenter()
        {
            // Init uses the designer-created controls, so it must run after InitializeComponent.
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            //Init TvImageList
            tvMsg.ImageList = imageList1;
            //init opname,Dept,Seeregion Purview
            XmlDocument xmlDoc = new XmlDocument(); //声明xml文档实例
            // The file is loaded relative to the current working directory, and the
            // Temp/Login/Name node must exist. SelectSingleNode returns null when it is missing,
            // and the next line then throws.
            xmlDoc.Load("temp.xml");    //载入xml
            XmlNode xmlNode = xmlDoc.SelectSingleNode("Temp/Login/Name");
            opname = xmlNode.InnerText.Trim();
            string sql = "select SeeRegion,InSide,Dept from Person Where Name='"
                + SqlText(opname) + "'";
            DataSet ds = new DataSet();
            dbc.FillDataSet(sql, ds, "list");
            DataTable dt = ds.Tables["list"];
            // Requires a Person row for the login name; with no row, Rows[0] throws.
            Dept = dt.Rows[0]["Dept"].ToString();
            SeeRegion = dt.Rows[0]["SeeRegion"].ToString();
            InSide = dt.Rows[0]["InSide"].ToString();
            if (SeeRegion == "1")
            {
                btnEdit.Visible = true;
            }
            else
            {
                btnEdit.Visible = false;
            }
            // The result is the filter fragment that the unfiltered list query appends after
            // "where 1=1".
            PurviewString = CManMsg.GetMsgInfo(opname, Dept, SeeRegion, 100);
            // Loads the list inside the constructor, so the tree and panel are already filled when
            // the form first appears.
            btnRefresh_Click(null, null );
        }

        /// <summary>
        /// 关闭跨线程调用检查
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmMsgCenter_Load(object sender, EventArgs e)
        {
            CheckForIllegalCrossThreadCalls = false;
        }

        /// <summary>
        /// 发布消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSend_Click(object sender, EventArgs e)
        {
            // Resetting the counter restarts the five-minute refresh cycle. It also makes the
            // reminder check run again five seconds later.
            timeNum = 0;
            FrmMsgSend frmsend = new FrmMsgSend();
            frmsend.ShowDialog();
            // The send form reports through a static flag, read after the modal dialog closes; the
            // list is reloaded only when the flag is set.
            if (FrmMsgSend.SendFlag)
            {
                btnRefresh_Click(null, null);
            }
        }

        /// <summary>
        /// 刷新消息列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            // The old detail is cleared because the tree is about to be rebuilt. RefreshMsg1
            // refills the panel from the first node.
            palMsg.Controls.Clear();
            string sqlstr = "";
            if (chkOnlyMe.Checked)
            {
                // Only-me mode takes the union of the latest 100 IDs the user sent and the latest
                // 100 IDs addressed to the user or the department. It joins each message to its
                // latest response time, and Mtime falls back to SendTime. For example, a message
                // sent at t1 whose last response came at t2 sorts by t2, and the newest 100 are
                // shown.
                sqlstr = " select top 100 id,type,content,";
                sqlstr += " Mtime=case when rtime is null then sendtime else rtime end  ";
                 sqlstr +=" from (select * from MessageList where ";
                 sqlstr+=" ID in( ";
                 sqlstr+=" select * from (";
                 sqlstr += " select top 100 id from messagelist where send='" + SqlText(opname) + "' ";
                 sqlstr += " order by id desc";
                 sqlstr+=" )as c";
                 sqlstr +=" union ";
                 sqlstr+=" select * from (";
                 sqlstr += " select top 100 id from messageaccept ";
                 sqlstr += " where accept ='" + SqlText(opname) + "' or accept='" + SqlText(Dept) + "'";
                 sqlstr+=" order by id desc";
                 sqlstr+=" )as d";
                 sqlstr+=" )";
                 sqlstr+=" )a";
                 sqlstr += " left join  (select msgid,rtime=max(responsetime) from responseList group by msgid)b  ";
                sqlstr += " on  a.id=b.msgid   order by MTime Desc";
            }
            else
            {
                // Same ordering by latest activity, limited to the messages that PurviewString
                // allows.
                sqlstr = " select top 100 id,type,content,";
                sqlstr+=" Mtime=case when rtime is null then sendtime else rtime end  ";
                sqlstr += " from (select * from messagelist where  1=1 " + PurviewString + ")a ";
                sqlstr += "left join  (select msgid,rtime=max(responsetime) from responseList group by msgid)b  ";
                sqlstr += " on  a.id=b.msgid   order by MTime Desc";
            }
            RefreshMsg1(sqlstr);
        }

        private void btnResponse_Click(object sender, EventArgs e)
        {
            //判断是否有选择消息，如没有，则提示
            if (palMsg.Controls.Count < 1)
            {
                MessageBox.Show("请选择要回复的消息!!", "提示:", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            else
            {
                int MsgID = 0;
                foreach (Control ctl in palMsg.Controls)
                {
                    // Finds the main-message control by its type name. AddChild adds exactly one
                    // per display, so MsgID is that message's ID.
                    if (ctl.GetType().ToString() == "MessageCenter.MsgMain")
                    {
                        MsgMain msgm = (MsgMain)ctl;
                        MsgID = msgm.ID;
                    }
                }
                FrmMsgResponse frmrep = new FrmMsgResponse(MsgID.ToString());
                frmrep.ShowDialog();

                // The message is redisplayed through a temporary node whose Tag is the int ID;
                // AddChild reads it with ToString. Responses are rebuilt under this node, which is
                // not in the tree.
                TreeNode tn = new TreeNode();
                tn.Tag = MsgID;
                tvMsg_AfterSelect(null, new TreeViewEventArgs(tn));
            }
        }//结束

        /// <summary>
        /// 查询消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnQuery_Click(object sender, EventArgs e)
        {
            timeNum = 0;
            FrmMsgQuery frmquery = new FrmMsgQuery(opname, Dept, InSide, SeeRegion);
            frmquery.ShowDialog();
            // The query form leaves its SQL in a static field. An empty value leaves the current
            // list in place. A non-empty query must return ID, Type and Content.
            if (FrmMsgQuery.sqlstr != "")
            {
                palMsg.Controls.Clear();
                RefreshMsg1(FrmMsgQuery.sqlstr);
            }
        }

        private void chkRead_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void tvMsg_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // Expanding and collapsing only switch ImageIndex. Only message nodes have children
            // and therefore the Tag that IsReadMsg reads.
            IsReadMsg(e);
        }

        private void tvMsg_AfterExpand(object sender, TreeViewEventArgs e)
        {
            IsReadMsg(e);
        }

        /// <summary>
        /// Chooses the icon from the read state and the action: a collapsed node gets 0 when unread
        /// or 2 when read, and an expanded node gets 1 or 3. Any MessageRead row for the user
        /// counts as read here, including reads of a response only.
        /// </summary>
        private void IsReadMsg(TreeViewEventArgs e)
        {
            //判断消息节点是否已阅读
            string sqlstr = "select Name from MessageRead where ID=" + e.Node.Tag.ToString();
            sqlstr += " and Name='" + SqlText(opname) + "'";
            sqlstr += " union select Name=Send from MessageList where ID=" + e.Node.Tag.ToString();
            sqlstr += " and Send='" + SqlText(opname) + "'";
            DataSet ds = new DataSet();
            dbc.FillDataSet(sqlstr, ds, "list");
            if (ds.Tables["list"].Rows.Count < 1)
            {
                if (e.Action == TreeViewAction.Collapse)
                {
                    e.Node.ImageIndex = 0;
                }
                else
                {
                    e.Node.ImageIndex = 1;
                }
            }
            else
            {
                if (e.Action == TreeViewAction.Collapse)
                {
                    e.Node.ImageIndex = 2;

                }
                else
                {
                    e.Node.ImageIndex = 3;
                }
            }
        }

        /// <summary>
        /// 编辑消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            //判断是否有选择消息，如没有，则提示
            if (palMsg.Controls.Count < 1)
            {
                MessageBox.Show("请选择要编辑的消息!!", "提示:", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            else
            {
                int MsgID = 0;
                foreach (Control ctl in palMsg.Controls)
                {
                    if (ctl.GetType().ToString() == "MessageCenter.MsgMain")
                    {
                        MsgMain msgm = (MsgMain)ctl;
                        MsgID = msgm.ID;
                    }
                }
                // Lists the message and all of its responses in one result ordered by time, each
                // row labelled with its type. The list is refreshed after the dialog whether or
                // not anything changed.
                string sqlstr = "select name =Send,type='主题',time=SendTime,Content from MessageList where ID=" + MsgID.ToString();
                sqlstr += " union select name=Response,type='回复',time=ResponseTime,Content from ResponseList where MsgID=" + MsgID.ToString();
                sqlstr+=  "  order by time";
                FrmMsgEdit frmEdit = new FrmMsgEdit(sqlstr, MsgID);
                frmEdit.ShowDialog();
                btnRefresh_Click(null, null);
            }

        }

        /// <summary>
        /// timer1 ticks every 1000 ms. The reminder check runs when the count reaches 5, and every
        /// 300 ticks the list refreshes and the count resets to 0. The cycle is therefore: a
        /// reminder at about 5 s, a refresh at 300 s, and then another reminder 5 s after each
        /// refresh.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timeNum = timeNum + 1;
            if (timeNum == 5) RemindMsg();
            if (timeNum % 300 == 0)
            {
                btnRefresh_Click(null, null);
                timeNum = 0;
            }
        }

        delegate void RunSub(TreeView parent, TreeNode Child, string ID, string ReadType);
        private void RefreshMessage()
        {
            btnRefresh_Click(null, null);
        }


        private void timer2_Tick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Finds messages addressed to the user whose reminder window contains today and whose
        /// IsRemind is "0". The dates are compared as their first ten characters against getdate()
        /// in style 120 (yyyy-mm-dd), so stored dates must use that form.
        /// </summary>
        private void RemindMsg()
        {
            string sqlstr = "select distinct ID from MessageAccept where Accept='"+SqlText(opname)+"'";
            sqlstr+= "  and substring (RemindDate,1,10)<=convert(varchar(10), getdate(), 120)";
            sqlstr+="  and substring (RemindDateEnd,1,10)>=convert(varchar(10), getdate(), 120)";
            sqlstr+="   and IsRemind='0'";
            DataSet reds = new DataSet();
            string msgN = "";
            dbc.FillDataSet(sqlstr, reds, "remind");
            for (int i = 0; i < reds.Tables["remind"].Rows.Count; i++)
            {
                // For example, IDs 3 and 7 give "  ID=3 or  ID=7 or". Cutting the last two
                // characters removes the trailing "or", and the result is wrapped as " and (  ID=3
                // or  ID=7 )", which the reminder form uses as a filter.
                msgN = msgN + "  ID=" + reds.Tables["remind"].Rows[i]["ID"].ToString() + " or";
            }
            if (msgN != "")
            {
                msgN = msgN.Substring(0, msgN.Length - 2);
                msgN = " and (" + msgN + ")";
                FrmRemind frmrem = new FrmRemind(msgN,opname);
                frmrem.TopMost = true;
                // Shown non-modal and top-most, so it stays above other windows while the timer
                // keeps running.
                frmrem.Show();
            }
        }

        private void chkOnlyMe_CheckedChanged(object sender, EventArgs e)
        {
            // Toggling the filter reloads the list immediately with the other query.
            btnRefresh_Click(null, null);
        }
    }
}
