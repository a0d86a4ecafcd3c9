/// <summary>
/// A pair of grid indices (i column, j row) that may lie outside the grid.
/// </summary>
public struct CellIndices
{
    public int i;

    public int j;

    public CellIndices(int i, int j)
    {
        this.i = i;
        this.j = j;
    }

    public override string ToString()
    {
        return $"({i},{j})";
    }
}
