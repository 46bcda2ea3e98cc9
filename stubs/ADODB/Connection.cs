// Stand-in for ADODB.Connection: a connection to the Atlas workbook provider. Here the provider is a
// folder (the connection string) that holds one recordset file per table and key (see Recordset).
namespace ADODB
{
    public class Connection
    {
        public string ConnectionString { get; set; }

        public void Open(string connectionString)
        {
            ConnectionString = connectionString;
        }
    }
}
