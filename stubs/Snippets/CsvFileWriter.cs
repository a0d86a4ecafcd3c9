// Stand-in for LiteCSV.CsvFileWriter (a public CSV writer snippet over StreamWriter): writes each row as one line of
// comma-separated values, quoting a value that holds a comma, a quote or a line break (quotes doubled).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LiteCSV
{
    public class CsvFileWriter : IDisposable
    {
        private readonly StreamWriter writer;

        public CsvFileWriter(string path)
        {
            writer = new StreamWriter(path, false, new UTF8Encoding(false));
        }

        public void WriteRow(List<string> row)
        {
            var line = new StringBuilder();
            for (int i = 0; i < row.Count; i++)
            {
                if (i > 0)
                    line.Append(',');
                string value = row[i] ?? "";
                if (value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0)
                    value = "\"" + value.Replace("\"", "\"\"") + "\"";
                line.Append(value);
            }
            writer.WriteLine(line.ToString());
        }

        public void Dispose()
        {
            writer.Dispose();
        }
    }
}
