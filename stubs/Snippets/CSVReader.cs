// Stand-in for CSVReader (the public Unity CSV-grid reader snippet, global namespace): splits CSV text into a grid.
// Layout: grid[column, row] (GetLength(0) = widest row's column count, GetLength(1) = row count). Fields may be
// quoted ("a,b", "say ""hi""", line breaks inside quotes); cells beyond a short row's end are "".
using System.Collections.Generic;
using System.Text;

public class CSVReader
{
    /// <summary>Splits csvText into grid[column, row], leaving out the first skipLines rows.</summary>
    public static string[,] SplitCSVGrid(string csvText, int skipLines)
    {
        List<List<string>> rows = SplitCSVRows(csvText ?? "");
        int rowCount = rows.Count - skipLines;
        if (rowCount < 0)
            rowCount = 0;

        int width = 0;
        for (int r = 0; r < rowCount; r++)
        {
            if (rows[r + skipLines].Count > width)
                width = rows[r + skipLines].Count;
        }

        string[,] grid = new string[width, rowCount];
        for (int r = 0; r < rowCount; r++)
        {
            List<string> row = rows[r + skipLines];
            for (int c = 0; c < width; c++)
                grid[c, r] = c < row.Count ? row[c] : "";
        }
        return grid;
    }

    private static List<List<string>> SplitCSVRows(string text)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var field = new StringBuilder();
        bool inQuotes = false;
        bool rowHasContent = false;

        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            if (inQuotes)
            {
                if (ch == '"')
                {
                    if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else
                {
                    field.Append(ch);
                }
                continue;
            }

            switch (ch)
            {
                case '"':
                    inQuotes = true;
                    rowHasContent = true;
                    break;
                case ',':
                    row.Add(field.ToString());
                    field.Clear();
                    rowHasContent = true;
                    break;
                case '\r':
                    break;
                case '\n':
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                    rowHasContent = false;
                    break;
                default:
                    field.Append(ch);
                    rowHasContent = true;
                    break;
            }
        }

        if (rowHasContent || field.Length > 0)
        {
            row.Add(field.ToString());
            rows.Add(row);
        }
        return rows;
    }
}
