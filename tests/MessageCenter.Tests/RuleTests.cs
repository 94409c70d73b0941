/*
 * Checks the rules the features rest on, at a finer grain. Some tests run the filter clauses from
 * CManMsg.GetMsgInfo, for the list and for queries, against a fixed set of eight messages. Others
 * check the input limits and numbering in the reply, read-mark and publish dialogs. Messages seeds
 * the set and keeps its IDs in messageIds, and Visible maps the IDs a clause lets through back to
 * positions in that array. The expectations can therefore be written as small indexes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MessageCenter.Tests
{
    /// <summary>The rules that the features rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Filled by Messages. Any test that calls Visible must call Messages first, because the
        /// IDs change each time the tables are refilled.
        /// </summary>
        static int[] messageIds;

        /// <summary>The IDs that the list's "1=1"+clause selects, as indexes into messageIds.</summary>
        static int[] Visible(string clause)
        {
            // The clause is appended after "where 1=1", so GetMsgInfo has to return either nothing
            // or text beginning with a condition joiner. Ordering by ID keeps the returned indexes
            // ascending, and an ID not found in messageIds would map to -1.
            var ds = new DataSet();
            new DBclass().FillDataSet("select ID from MessageList where 1=1" + clause + " order by ID", ds, "t");
            return ds.Tables["t"].Rows.Cast<DataRow>().Select(r => Array.IndexOf(messageIds, Convert.ToInt32(r["ID"]))).ToArray();
        }

        /// <summary>
        /// Index 3 has ShowBeforeRemind 0 and a window starting tomorrow, so it is expected to stay
        /// hidden until then; index 4's window began yesterday. Index 7's sender is written with a
        /// doubled quote, so the stored name holds a single apostrophe.
        /// </summary>
        static void Messages()
        {
            StandIn.Start("李四");
            string yesterday = "'" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + "'", tomorrow = "'" + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") + "'";
            messageIds = new[]
            {
                StandIn.Message("王五", "私有给市场部", "市场部", isPrivate: "1"),
                StandIn.Message("王五", "私有给技术部", "技术部", isPrivate: "1"),
                StandIn.Message("王五", "公开", "市场部"),
                StandIn.Message("赵六", "明天起显示", "李四", showBefore: "0", remind: tomorrow, remindEnd: tomorrow),
                StandIn.Message("赵六", "昨天起显示", "技术部", showBefore: "0", remind: yesterday, remindEnd: tomorrow),
                StandIn.Message("李四", "自己的私有", "市场部", isPrivate: "1"),
                StandIn.Message("王五", "分部内部", "市场部", openCrop: "0", inside: "分部"),
                StandIn.Message("O''Brien", "引号", "市场部", isPrivate: "1"),
            };
        }

        [Fact]
        public void ListVisibilityBySeeRegion()
        {
            Messages();
            // The final flag differs between calls. With "1" all eight are visible. With "0" the
            // user sees 1, 2, 4, 5 and 6, which leaves out another department's private message,
            // the not-yet-shown index 3 and another sender's private index 7. With "2" the user
            // sees only 1, 4 and 5. The last call passes a name containing an apostrophe, which
            // the clause must quote correctly to return index 7.
            Assert.Equal(new[] { 1, 2, 4, 5, 6 }, Visible(CManMsg.GetMsgInfo("李四", "技术部", "0", 100)));
            Assert.Equal(Enumerable.Range(0, 8), Visible(CManMsg.GetMsgInfo("李四", "技术部", "1", 100)));
            Assert.Equal(new[] { 1, 4, 5 }, Visible(CManMsg.GetMsgInfo("李四", "技术部", "2", 100)));
            Assert.Equal(new[] { 7 }, Visible(CManMsg.GetMsgInfo("O'Brien", "无", "2", 100)));
        }

        [Fact]
        public void QueryVisibilityBySeeRegionAndInsideGroup()
        {
            Messages();
            // Unlike the list, the query clause is expected to include index 3 even though its
            // window has not started. It drops index 6 because that message belongs to another
            // inside group.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Visible(CManMsg.GetMsgInfo("李四", "技术部", "总部", "0")));
            Assert.Equal(new[] { 1, 3, 4, 5 }, Visible(CManMsg.GetMsgInfo("李四", "技术部", "总部", "2")));
            Assert.Equal(new[] { 7 }, Visible(CManMsg.GetMsgInfo("O'Brien", "无", "无", "2")));
        }

        [Fact]
        public void ReplyRefusesEmptyAndTooLongAndNumbersFromOne()
        {
            StandIn.Start("李四");
            int id = StandIn.Message("王五", "回复规则", "技术部");
            StandIn.Exec("insert into ResponseList (MsgID,ReNo,Response,Content) values(" + id + ",1,'王五','第一')");
            Ui.Run(() =>
            {
                var frm = new FrmMsgResponse(id.ToString());
                frm.Show();
                var text = Ui.Find<TextBox>(frm, "txtContent");
                // A whitespace-only reply is expected to be refused with one window. So is a reply
                // of 250 wide characters.
                foreach (string refused in new[] { "  ", new string('中', 250) })
                {
                    text.Text = refused;
                    var seen = Ui.Answer(Ui.Ok);
                    Ui.Click(frm, "btnResponse");
                    Assert.Single(seen);
                }
                // Neither refused reply wrote a row, so only the seeded reply is left.
                Assert.Equal(1, StandIn.Scalar("select count(*) from ResponseList"));
                // This text is also 250 characters long, yet it is accepted. The limit the test
                // expects is therefore not a plain character count, and swapping one wide
                // character for "a" brings the text under it.
                text.Text = new string('中', 249) + "a";
                Ui.Answer(Ui.Yes);
                Ui.Click(frm, "btnResponse");
                // The new reply is numbered one above the existing highest ReNo: 1 + 1 = 2.
                Assert.Equal(2, StandIn.Scalar("select ReNo from ResponseList where Response='李四'"));
            });
        }

        [Fact]
        public void ReadMarksSkipOwnMessagesAndRepeats()
        {
            StandIn.Start("李四");
            int own = StandIn.Message("李四", "自己发的", "技术部");
            StandIn.Exec("insert into ResponseList (MsgID,ReNo,Response,Content) values(" + own + ",1,'李四','自己回的')");
            int other = StandIn.Message("王五", "别人发的", "技术部");
            Ui.Run(() =>
            {
                var frm = FeatureTests.Open();
                // Checking the read boxes on the user's own message and own reply is expected to
                // write no MessageRead rows at all.
                Ui.Find<CheckBox>(FeatureTests.Shown<MsgMain>(frm, "自己发的"), "chkRead").Checked = true;
                Ui.Find<CheckBox>(Ui.Find<Panel>(frm, "palMsg").Controls.OfType<MsgResponse>().Single(), "chkRead").Checked = true;
                Assert.Equal(0, StandIn.Scalar("select count(*) from MessageRead"));
                // The message is re-shown and checked twice, but only one read row is expected for
                // it.
                for (int i = 0; i < 2; i++)
                {
                    var read = Ui.Find<CheckBox>(FeatureTests.Shown<MsgMain>(frm, "别人发的"), "chkRead");
                    read.Checked = true;
                }
                Assert.Equal(1, StandIn.Scalar("select count(*) from MessageRead where ID=" + other));
                frm.Close();
            });
        }

        [Fact]
        public void PublishRefusesWithoutContentOrReceiver()
        {
            StandIn.Start("王五");
            Ui.Run(() =>
            {
                var frm = new FrmMsgSend();
                frm.Show();
                Application.DoEvents();
                // First the content is blank, then there is content but no receiver is checked.
                // Each is expected to be refused with exactly one window, and neither sets
                // SendFlag or writes a message.
                foreach (string content in new[] { " ", "有内容" })
                {
                    Ui.Find<TextBox>(frm, "txtContent").Text = content;
                    var seen = Ui.Answer(Ui.Ok);
                    Ui.Click(frm, "btnSend");
                    Assert.Single(seen);
                }
                Assert.False(FrmMsgSend.SendFlag);
                Assert.Equal(0, StandIn.Scalar("select count(*) from MessageList"));
                frm.Close();
            });
        }
    }
}
