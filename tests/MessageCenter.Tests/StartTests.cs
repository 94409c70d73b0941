/*
 * Checks the form's first opening for the user named in temp.xml. Only the department notice is
 * listed, not the private message addressed to another user. btnEdit is hidden for this user, and
 * palMsg already holds controls before any node is selected.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MessageCenter.Tests
{
    public class StartTests
    {
        [Fact]
        public void OpensForTheTempXmlUserWithHisVisibleMessages()
        {
            StandIn.Start("李四");
            StandIn.Message("王五", "给技术部的通知", "技术部");
            StandIn.Message("王五", "私有消息", "王五", isPrivate: "1");
            Ui.Run(() =>
            {
                var frm = new FrmMsgCenter();
                frm.Show();
                Application.DoEvents();
                var tv = Ui.Find<TreeView>(frm, "tvMsg");
                Assert.Equal("给技术部的通知", Assert.Single(tv.Nodes.Cast<TreeNode>()).Text);
                Assert.False(Ui.Find<Button>(frm, "btnEdit").Visible);
                Assert.NotEmpty(Ui.Find<Panel>(frm, "palMsg").Controls);
                frm.Close();
            });
        }
    }
}
