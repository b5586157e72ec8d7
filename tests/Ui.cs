using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ZendaVik.SqlScriptGenerator;

/// <summary>
/// What a user does in the windows: clicks a tree node, confirms the options dialog.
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
    /// Presses OK in the options dialog, and closes an error box that may follow, as a user would.
    /// </summary>
    public static void ConfirmOptions()
    {
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
            if (dialog is SqlGeneratorOptionsWindow)
                dialog.AcceptButton.PerformClick();
            else if (dialog != null)
                dialog.Close();
        };
        timer.Start();
    }
}
