/*
 * Drives FrmMsgCenter from end to end against the database that StandIn prepares. Each test seeds
 * rows with StandIn.Start, Message and Exec, then runs the form on the STA thread from Ui.Run. It
 * then checks the tree tvMsg, the controls placed in the panel palMsg and the rows written back.
 * Open, Node and Shown are shared with RuleTests: Open shows the form, Node finds a top-level
 * message by its text, and Shown selects that message so the panel fills. Dialogs the form will
 * open are answered with Ui.Answer, which must be registered before the click that opens them.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using _3DES;
using Xunit;

namespace MessageCenter.Tests
{
    /// <summary>One test a feature, through FrmMsgCenter and the dialogs it opens.</summary>
    public class FeatureTests
    {
        /// <summary>
        /// Show only queues the form's load and paint messages, and DoEvents processes them, so the
        /// tree is filled before the caller inspects it.
        /// </summary>
        internal static FrmMsgCenter Open()
        {
            var frm = new FrmMsgCenter();
            frm.Show();
            Application.DoEvents();
            return frm;
        }

        /// <summary>
        /// Searches only the root level of tvMsg, so reply nodes are never found. Returns null when
        /// no message has that text, and SingleOrDefault throws if two root messages share it.
        /// </summary>
        internal static TreeNode Node(FrmMsgCenter frm, string text)
        {
            return Ui.Find<TreeView>(frm, "tvMsg").Nodes.Cast<TreeNode>().SingleOrDefault(n => n.Text == text);
        }

        /// <summary>
        /// Selecting the node is what makes the form refill palMsg, and DoEvents lets that handler
        /// finish. Returns the first control of type T in the panel, or null if none was added.
        /// </summary>
        internal static T Shown<T>(FrmMsgCenter frm, string text) where T : Control
        {
            var tv = Ui.Find<TreeView>(frm, "tvMsg");
            tv.SelectedNode = Node(frm, text);
            Application.DoEvents();
            return Ui.Find<Panel>(frm, "palMsg").Controls.OfType<T>().FirstOrDefault();
        }

        [Fact]
        public void RefreshColoursByTypeShowsRepliesAndOnlyMine()
        {
            // Seeds three messages: an urgent one from another sender with one reply, one sent by
            // the logged-in user, and one for another department that the only-mine filter is
            // expected to hide.
            StandIn.Start("李四");
            int urgent = StandIn.Message("王五", "紧急通知", "技术部");
            // Message always inserts Type '2'. This update switches the first message to Type '0',
            // which the tree is expected to draw in red.
            StandIn.Exec("update MessageList set Type='0' where ID=" + urgent);
            StandIn.Message("李四", "我发的", "市场部");
            StandIn.Message("王五", "市场部的", "市场部");
            StandIn.Exec("insert into ResponseList (MsgID,ReNo,Response,Content) values(" + urgent + ",1,'王五','补充')");
            Ui.Run(() =>
            {
                var frm = Open();
                Assert.Equal(3, Ui.Find<TreeView>(frm, "tvMsg").Nodes.Count);
                TreeNode n = Node(frm, "紧急通知");
                Assert.Equal(System.Drawing.Color.Red, n.ForeColor);
                // Per these assertions, a message from someone else gets an ImageIndex below 2,
                // one the user sent gets 2 or more, and a reply node gets 4.
                Assert.True(n.ImageIndex < 2);
                Assert.Equal("补充", n.Nodes[0].Text);
                Assert.Equal(4, n.Nodes[0].ImageIndex);
                Assert.Equal(System.Drawing.Color.SteelBlue, Node(frm, "我发的").ForeColor);
                Assert.True(Node(frm, "我发的").ImageIndex >= 2);
                // Setting Checked raises the change event synchronously, so the tree is expected
                // to be rebuilt by the next line without pumping messages; it drops from three
                // nodes to two.
                Ui.Find<CheckBox>(frm, "chkOnlyMe").Checked = true;
                Assert.Null(Node(frm, "市场部的"));
                Assert.Equal(2, Ui.Find<TreeView>(frm, "tvMsg").Nodes.Count);
                frm.Close();
            });
        }

        [Fact]
        public void SelectingShowsMessageRemindAndReplies()
        {
            StandIn.Start("李四");
            // The remind window runs from yesterday to tomorrow, so today falls inside it. The
            // dates are wrapped in quotes because Message splices them into its SQL unquoted.
            string from = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), to = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            int id = StandIn.Message("王五", "带提醒", "技术部,李四", remind: "'" + from + "'", remindEnd: "'" + to + "'");
            // Marks the logged-in user's receiver row as reminded, which is why the remind panel
            // is expected to list that user under Remind.
            StandIn.Exec("update MessageAccept set IsRemind='1' where Accept='李四'");
            // A MessageRead row with a null ReNo marks the message itself as read rather than a
            // reply. The content is then expected to gain a second line naming that reader.
            StandIn.Exec("insert into MessageRead (ID,ReNo,Name) values(" + id + ",null,'赵六')");
            StandIn.Exec("insert into ResponseList (MsgID,ReNo,Response,Content) values(" + id + ",1,'王五','回复一')");
            Ui.Run(() =>
            {
                var frm = Open();
                var main = Shown<MsgMain>(frm, "带提醒");
                Assert.Equal("王五", main.Send);
                Assert.Equal("是", main.NeedResponse);
                Assert.Equal("技术部,李四", main.Accept);
                Assert.Equal("带提醒\n(已阅读：赵六)", main.Content);
                var remind = Ui.Find<Panel>(frm, "palMsg").Controls.OfType<MsgRemind>().Single();
                Assert.Equal(from + "～" + to, remind.RemindDate);
                Assert.Equal("李四", remind.Remind);
                Assert.Equal("回复一", Ui.Find<Panel>(frm, "palMsg").Controls.OfType<MsgResponse>().Single().Content);
                // Message returns the new ID, and deleting its MessageAccept rows leaves a message
                // with no receivers. For that message, Accept is expected to be an empty string.
                StandIn.Exec("delete from MessageAccept where ID=" + StandIn.Message("王五", "无接收人", "李四"));
                Ui.Click(frm, "btnRefresh");
                Assert.Equal("", Shown<MsgMain>(frm, "无接收人").Accept);
                frm.Close();
            });
        }

        [Fact]
        public void MarkReadWritesReadRowsAndTheTreeShowsRead()
        {
            StandIn.Start("李四");
            int id = StandIn.Message("王五", "请阅", "技术部");
            StandIn.Exec("insert into ResponseList (MsgID,ReNo,Response,Content) values(" + id + ",1,'王五','再阅')");
            Ui.Run(() =>
            {
                var frm = Open();
                // The read box on the message and the one on the reply each write a row: ReNo is
                // null for the message and equals the reply's ReNo for the reply.
                Ui.Find<CheckBox>(Shown<MsgMain>(frm, "请阅"), "chkRead").Checked = true;
                Ui.Find<CheckBox>(Ui.Find<Panel>(frm, "palMsg").Controls.OfType<MsgResponse>().Single(), "chkRead").Checked = true;
                Assert.Equal(1, StandIn.Scalar("select count(*) from MessageRead where ID=" + id + " and ReNo is null and Name='李四'"));
                Assert.Equal(1, StandIn.Scalar("select count(*) from MessageRead where ID=" + id + " and ReNo=1 and Name='李四'"));
                Ui.Click(frm, "btnRefresh");
                // After a refresh, a message the user has read is expected to show image index 3.
                Assert.Equal(3, Node(frm, "请阅").ImageIndex);
                frm.Close();
            });
        }

        [Fact]
        public void ReplyWritesResponseAndShowsIt()
        {
            StandIn.Start("李四");
            Ui.Run(() =>
            {
                var frm = Open();
                // With no message selected, btnResponse is expected to show one window titled with
                // the prompt text, which Ok closes.
                var seen = Ui.Answer(Ui.Ok);
                Ui.Click(frm, "btnResponse");
                Assert.Equal(new[] { "提示:" }, seen);
                int id = StandIn.Message("王五", "要回复", "技术部");
                Ui.Click(frm, "btnRefresh");
                Shown<MsgMain>(frm, "要回复");
                // Two modal windows are answered in order: the reply dialog, filled and submitted
                // from inside its own message loop, and then a confirmation answered Yes. seen
                // records both titles.
                seen = Ui.Answer(f => { Ui.Find<TextBox>(f, "txtContent").Text = "收到"; Ui.Click(f, "btnResponse"); }, Ui.Yes);
                Ui.Click(frm, "btnResponse");
                Assert.Equal(new[] { "回复消息", "提示" }, seen);
                // The first reply to a message is expected to be stored with ReNo 1 under the
                // replying user's name.
                Assert.Equal("李四", StandIn.Scalar("select Response from ResponseList where ReNo=1 and MsgID=" + id));
                Assert.Equal("收到", Ui.Find<Panel>(frm, "palMsg").Controls.OfType<MsgResponse>().Single().Content);
                frm.Close();
            });
        }

        [Fact]
        public void PublishToADepartmentShowsForItsPeopleOnly()
        {
            StandIn.Start("王五");
            Ui.Run(() =>
            {
                var frm = Open();
                // One step fills the publish dialog, checks a single department, marks the message
                // private and sends it, all before the dialog closes.
                Ui.Answer(f =>
                {
                    Ui.Find<TextBox>(f, "txtContent").Text = "技术部周会";
                    var dept = Ui.Find<CheckedListBox>(f, "clbDept");
                    dept.SetItemChecked(dept.Items.IndexOf("技术部"), true);
                    Ui.Find<CheckBox>(f, "chkPrivate").Checked = true;
                    Ui.Click(f, "btnSend");
                });
                Ui.Click(frm, "btnSend");
                // SendFlag is static state on FrmMsgSend, read after the dialog has closed. The
                // test expects it to be set by a successful publish.
                Assert.True(FrmMsgSend.SendFlag);
                Assert.NotNull(Node(frm, "技术部周会"));
                frm.Close();
            });
            // Runs after the form has closed. The only receiver row is expected to hold the
            // department name itself, not one row per person.
            Assert.Equal("技术部", StandIn.Scalar("select Accept from MessageAccept"));
            // Login rewrites only temp.xml, so the rows stay and each new FrmMsgCenter reads the
            // new user. The test expects this user to see the private message and the next user
            // not to.
            StandIn.Login("李四");
            Ui.Run(() => { var frm = Open(); Assert.NotNull(Node(frm, "技术部周会")); frm.Close(); });
            StandIn.Login("赵六");
            Ui.Run(() => { var frm = Open(); Assert.Null(Node(frm, "技术部周会")); frm.Close(); });
        }

        [Fact]
        public void QueryShowsTheVisibleMessagesThatMatch()
        {
            StandIn.Start("李四");
            // OpenCrop '0' limits a message to its inside group. The message marked for the other
            // group is expected never to appear in this user's query results.
            StandIn.Message("王五", "季度报告", "市场部", openCrop: "0", inside: "总部");
            StandIn.Message("王五", "季度计划", "市场部", openCrop: "0", inside: "分部");
            StandIn.Message("王五", "周报", "市场部");
            Ui.Run(() =>
            {
                var frm = Open();
                // Leaving the query dialog by its exit button is expected to clear sqlstr and
                // leave all three messages in the tree.
                Ui.Answer(f => Ui.Click(f, "btnExit"));
                Ui.Click(frm, "btnQuery");
                Assert.Equal("", FrmMsgQuery.sqlstr);
                Assert.Equal(3, Ui.Find<TreeView>(frm, "tvMsg").Nodes.Count);
                Ui.Answer(f => { Ui.Find<TextBox>(f, "txtContent").Text = "季度"; Ui.Click(f, "btnQuery"); });
                Ui.Click(frm, "btnQuery");
                // The search text matches both quarterly messages, but only the one in this user's
                // inside group comes back.
                Assert.Equal(new[] { "季度报告" }, Ui.Find<TreeView>(frm, "tvMsg").Nodes.Cast<TreeNode>().Select(n => n.Text));
                frm.Close();
            });
        }

        [Fact]
        public void EditChangesTheContentOfAMessage()
        {
            StandIn.Start("张三");
            Ui.Run(() =>
            {
                var frm = Open();
                // With no message selected, btnEdit is expected to show one prompt window and open
                // no editor.
                var seen = Ui.Answer(Ui.Ok);
                Ui.Click(frm, "btnEdit");
                Assert.Equal(new[] { "提示:" }, seen);
                int id = StandIn.Message("王五", "原文", "技术部");
                Ui.Click(frm, "btnRefresh");
                Shown<MsgMain>(frm, "原文");
                // The edit dialog lists messages in lvMsg. Selecting the first one, saving new
                // text and exiting is expected to leave the tree showing the changed content.
                Ui.Answer(f =>
                {
                    Ui.Find<ListView>(f, "lvMsg").Items[0].Selected = true;
                    Ui.Find<TextBox>(f, "txtContent").Text = "改后";
                    Ui.Click(f, "btnSave");
                    Ui.Click(f, "btnExit");
                });
                Ui.Click(frm, "btnEdit");
                Assert.NotNull(Node(frm, "改后"));
                frm.Close();
            });
        }

        [Fact]
        public void RemindOffersTodaysMessagesUntilAcknowledged()
        {
            StandIn.Start("李四");
            string yesterday = "'" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + "'", tomorrow = "'" + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") + "'";
            StandIn.Message("王五", "今天提醒", "李四", remind: yesterday, remindEnd: tomorrow);
            StandIn.Message("王五", "明天提醒", "李四", remind: tomorrow, remindEnd: tomorrow);
            Ui.Run(() =>
            {
                var frm = Open();
                // RemindMsg is private, so it is reached by reflection and called directly, not
                // left to whatever triggers it in the running program.
                MethodInfo remindMsg = typeof(FrmMsgCenter).GetMethod("RemindMsg", BindingFlags.NonPublic | BindingFlags.Instance);
                remindMsg.Invoke(frm, null);
                var rem = Application.OpenForms.OfType<FrmRemind>().Single();
                Application.DoEvents();
                // Only the message whose remind window contains today is offered, and its content
                // sits in sub-item 3. The message whose window starts tomorrow is left out.
                Assert.Equal(new[] { "今天提醒" }, Ui.Find<ListView>(rem, "lvMsg").Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text));
                // Acknowledging with btnOK is expected to stop a second RemindMsg call from
                // opening any FrmRemind again.
                Ui.Click(rem, "btnOK");
                Application.DoEvents();
                remindMsg.Invoke(frm, null);
                Assert.Empty(Application.OpenForms.OfType<FrmRemind>());
                Assert.Equal("李四", Shown<MsgRemind>(frm, "今天提醒").Remind);
                frm.Close();
            });
        }

        [Fact]
        public void TripleDesRoundTripsAndDecryptsDBConfig()
        {
            // Only checks that DecryptString undoes EncryptString for text that mixes wide and
            // ASCII characters and includes a space.
            var des = new TripleDesEncrypt();
            Assert.Equal("用户 sa", des.DecryptString(des.EncryptString("用户 sa")));
            // SetStrConn reads the DBConfig.xml that StandIn rewrote, so the data source is
            // expected to be the loopback address followed by a comma and the port.
            string conn = new DBclass().SetStrConn();
            Assert.StartsWith("user id=sa;data source=127.0.0.1,", conn);
            Assert.Contains(";password=MsgCenter2026;", conn);
        }
    }
}
