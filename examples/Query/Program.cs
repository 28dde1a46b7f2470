using System;
using System.Data;
using Pelleren.DatabaseProvider;

// Runs the SQL given on the command line through DbAccess.Query, with the gmis.config beside the
// program, and prints each row that comes back, its columns separated by tabs.
DataSet ds = DbAccess.Query(string.Join(" ", args));
foreach (DataTable table in ds.Tables)
{
    foreach (DataRow row in table.Rows)
        Console.WriteLine(string.Join("\t", row.ItemArray));
}
