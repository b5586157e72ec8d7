/*
 * Lists the four kinds of query a caller can choose from.
 */
using System.Windows.Forms;
using System.Data.SqlTypes;

namespace ZendaVik.SqlScriptGenerator
{
    public enum TypeOfQuery
    {
        InsertOnly,
        InsertOnlyNewRecords,
        InsertOrUpdate,
        UpdateOnly
    }
}
