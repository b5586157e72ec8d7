/*
 * Holds the settings that Program fills and the user may change before SqlGenerator reads them.
 */
namespace ZendaVik.SqlScriptGenerator
{
    /// <summary>
    /// What SqlGenerator scripts, edited in the options window's property grid.
    /// </summary>
    public class SqlGeneratorOptions
    {
        /// <summary>
        /// False unless set, so by default no DELETE is scripted.
        /// </summary>
        private bool generateDeleteStatement;
        private TypeOfQuery queryType;
        private string[] tables;

        public bool GenerateDeleteStatement
        {
            get { return generateDeleteStatement; }
            set { generateDeleteStatement = value; }
        }

        public TypeOfQuery QueryType
        {
            get { return queryType; }
            set { queryType = value; }
        }

        public string[] Tables
        {
            get { return tables; }
            set { tables = value; }
        }
    }
}
