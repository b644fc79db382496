using System;
using EasyLoaderCore;

namespace EasyLoaderExample
{
    /// <summary>
    /// Shows how a caller uses EasyLoaderCore: an ODBC connection and the tables picked for upload.
    /// Usage: dotnet run --project example -- "&lt;ODBC connection string&gt;" &lt;table file&gt;...
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            Uploader uploader = new Uploader();

            Connection connection = new Connection();
            connection.IsODBC = true;
            connection.ConnectionString = args.Length > 0 ? args[0] : "";
            Console.WriteLine("Connection: " + connection.DisplayString);
            Console.WriteLine("DSN: " + connection.DSN);
            Console.WriteLine("User id: " + connection.ODBCUserId);
            Console.WriteLine("Database: " + connection.ODBCDatabase);
            Console.WriteLine(connection.IsConnectEnabled ? "Connecting is enabled" : "Connecting is not enabled");

            UploadSettings settings = new UploadSettings();
            for (int i = 1; i < args.Length; i++)
            {
                settings.Tables.Add(new Table(args[i]));
            }
            foreach (Table table in settings.Tables)
            {
                Console.WriteLine("Table " + table.SourceTable + " -> server table " + table.ServerTableNameString + ", operation: " + table.OperationName);
            }

            uploader.Term();
        }
    }
}
