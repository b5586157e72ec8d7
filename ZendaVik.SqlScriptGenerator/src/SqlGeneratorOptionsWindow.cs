using System.Windows.Forms;

namespace ZendaVik.SqlScriptGenerator
{
    /// <summary>
    /// Dialog that edits a SqlGeneratorOptions in its property grid; OK or Cancel closes it.
    /// </summary>
    public partial class SqlGeneratorOptionsWindow : Form
    {
        public SqlGeneratorOptionsWindow()
        {
            InitializeComponent();
        }

        public PropertyGrid SSGPropertyGrid
        {
            get { return propertyGrid; }
        }
    }
}
