/// <summary>
/// How a grid selection picks its cells: from the side an event comes from, or by rows, columns
/// or around a cell.
/// </summary>
public enum GridSelectorType
{
    direction,
    rows,
    columns,
    around
}
