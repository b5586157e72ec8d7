/*
 * Selects how connection strings authenticate: integrated Windows security, or SQL Server user ID
 * and password.
 */
namespace ZendaVik.SqlScriptGenerator
{
    public enum AuthenticationMethods
    {
        Windows,
        SqlServer
    }
}
