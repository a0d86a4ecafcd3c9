/// <summary>
/// The shapes of cells a trait or a selection reaches around a cell (Grid.SelectionGridType gives
/// each its pattern; G is the whole grid).
/// </summary>
public enum SelectionGridTypeEnum
{
    X,
    Man1,
    Man2,
    Man3,
    Man4,
    X_Self,
    X_All,
    Diagonal,
    S,
    slf,
    L,
    R,
    U,
    D,
    UD,
    LR,
    LineH,
    LineV,
    TrisH,
    TrisV,
    G
}
