using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ZendaVik.SqlScriptGenerator;

/// <summary>
/// What a user does in the windows: clicks a tree node, answers the options dialog.
/// </summary>
static class Ui
{
    public static TreeView Tree(ServerExplorerWindow explorer)
    {
        return explorer.Controls[0].Controls.OfType<TreeView>().Single();
    }

    public static void Click(ServerExplorerWindow explorer, string server, string database)
    {
        TreeNode node = Tree(explorer).Nodes.Cast<TreeNode>().Single(n => n.Text == server);
        node = database == null ? node : node.Nodes.Cast<TreeNode>().Single(n => n.Text == database);
        typeof(ServerExplorerWindow).GetMethod("serversExplorer_NodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(explorer, new object[] { Tree(explorer), new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0) });
    }

    /// <summary>
    /// Presses OK or Cancel in the options dialog once it is shown.
    /// </summary>
    public static void AnswerOptions(bool ok)
    {
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            SqlGeneratorOptionsWindow window = Application.OpenForms.OfType<SqlGeneratorOptionsWindow>().FirstOrDefault();
            if (window != null)
            {
                timer.Dispose();
                (ok ? window.AcceptButton : window.CancelButton).PerformClick();
            }
        };
        timer.Start();
    }
}
