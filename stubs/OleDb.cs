// Stand-in for the Jet 4.0 OLE DB provider, which exists only on Windows. Compiled into the
// installer off Windows in place of System.Data's OleDb types (see the csproj), with only the
// members the installer calls. It reads the .mdb file through Debian's mdbtools.
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        public string ConnectionString { get; set; }
        internal string DataSource;

        public void Open()
        {
            foreach (var part in ConnectionString.Split(';'))
            {
                var pair = part.Split(new[] { '=' }, 2);
                if (pair.Length == 2 && pair[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    DataSource = pair[1].Trim();
            }
            if (DataSource == null)
                throw new InvalidOperationException("The connection string has no Data Source.");
            MdbTool.Run("mdb-ver", DataSource);
        }

        public void Close()
        {
            DataSource = null;
        }
    }

    public class OleDbCommand
    {
        internal string CommandText;
        internal OleDbConnection Connection;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }
    }

    public class OleDbDataAdapter
    {
        private OleDbCommand selectCommand;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>
        /// Runs "SELECT * FROM table" through mdb-export and fills a DataTable named srcTable:
        /// the header line gives the columns (as text), each further record a row. A bare empty
        /// field is a null, a quoted one an empty string.
        /// </summary>
        public int Fill(DataSet dataSet, string srcTable)
        {
            var match = Regex.Match(selectCommand.CommandText,
                @"^\s*SELECT\s+\*\s+FROM\s+\[?(\w+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new NotSupportedException("Only SELECT * FROM <table> is supported: " + selectCommand.CommandText);
            if (selectCommand.Connection.DataSource == null)
                throw new InvalidOperationException("The connection is not open.");

            var records = ParseCsv(MdbTool.Run("mdb-export", selectCommand.Connection.DataSource, match.Groups[1].Value));
            var table = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
            foreach (var name in records[0])
            {
                if (!table.Columns.Contains((string)name))
                    table.Columns.Add((string)name);
            }
            for (int r = 1; r < records.Count; r++)
            {
                var row = table.NewRow();
                for (int c = 0; c < records[0].Count && c < records[r].Count; c++)
                    row[(string)records[0][c]] = records[r][c];
                table.Rows.Add(row);
            }
            return records.Count - 1;
        }

        /// <summary>
        /// Splits mdb-export's output into records of fields: fields are separated by commas,
        /// records by line breaks, and a field in double quotes may hold both, with "" for a quote.
        /// </summary>
        private static List<List<object>> ParseCsv(string text)
        {
            var records = new List<List<object>>();
            var record = new List<object>();
            var field = new StringBuilder();
            bool quoted = false, inQuotes = false;
            if (!text.EndsWith("\n"))
                text += "\n";
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (inQuotes)
                {
                    if (ch != '"') field.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
                    else inQuotes = false;
                }
                else if (ch == '"')
                {
                    inQuotes = quoted = true;
                }
                else if (ch == ',' || ch == '\n')
                {
                    record.Add(field.Length > 0 || quoted ? (object)field.ToString() : DBNull.Value);
                    field.Clear();
                    quoted = false;
                    if (ch == '\n')
                    {
                        records.Add(record);
                        record = new List<object>();
                    }
                }
                else
                {
                    field.Append(ch);
                }
            }
            return records;
        }
    }

    internal static class MdbTool
    {
        /// <summary>Runs an mdbtools command and returns its output; throws with its error text when it fails.</summary>
        internal static string Run(string tool, params string[] args)
        {
            var info = new ProcessStartInfo(tool)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            foreach (var arg in args)
                info.Arguments += "\"" + arg.Replace("\"", "\\\"") + "\" ";
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(tool + ": " + error.Result.Trim());
                return output;
            }
        }
    }
}
