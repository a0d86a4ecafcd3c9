/*
 * Defines fixed selection shapes as lists of integer [x, y] offsets from a centre cell, with y
 * positive upward as in the Up shape. Each subclass fills relativeDirections once in its
 * constructor. The Manhattan shape builds a diamond of a given radius, and the two line shapes
 * build 20 offsets along one axis.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SelectionGridType
{
    /// <summary>
    /// Each entry is a two-element offset, and an entry of {0, 0} includes the centre cell itself.
    /// </summary>
    public int[][] relativeDirections;
}

public class SelectionGridType_Self : SelectionGridType
{
    public SelectionGridType_Self()
    {
        // A new int[2] is zero-filled, so the only offset is the centre.
        relativeDirections = new int[1][]{
            new int[2]
        };
    }
}

public class SelectionGridType_Cross : SelectionGridType
{
    public SelectionGridType_Cross()
    {
        relativeDirections = new int[4][]{
            new[] { -1, 0 },
            new[] { 0, 1 },
            new[] { +1, 0 },
            new[] { 0, -1 },
        };
    }
}

public class SelectionGridType_CrossSelf : SelectionGridType
{
    public SelectionGridType_CrossSelf()
    {
        relativeDirections = new int[5][]{
            new[] { 0, 0 },
            new[] { -1, 0 },
            new[] { 0, 1 },
            new[] { +1, 0 },
            new[] { 0, -1 }
        };
    }
}

public class SelectionGridType_Diagonal : SelectionGridType
{
    public SelectionGridType_Diagonal()
    {
        relativeDirections = new int[4][]{
            new[] { -1, 1 },
            new[] { -1, -1 },
            new[] { +1, 1 },
            new[] { +1, -1 },
        };
    }
}

public class SelectionGridType_Square : SelectionGridType
{
    public SelectionGridType_Square()
    {
        // The four orthogonal neighbours come first, then the four diagonals.
        relativeDirections = new int[8][]{
            new[] { -1, 0 },
            new[] { 0, 1 },
            new[] { +1, 0 },
            new[] { 0, -1 },
            new[] { -1, -1 },
            new[] { +1, -1 },
            new[] { +1, 1 },
            new[] { -1, 1 },
        };
    }
}

public class SelectionGridType_Manhattan : SelectionGridType
{
	/// <summary>
	/// Collects every offset whose |i| + |j| is at most distance, leaving out {0, 0} unless
	/// countSelf is true. Distance 1 gives the four orthogonal neighbours, and distance 2 gives 12
	/// offsets.
	/// </summary>
	public SelectionGridType_Manhattan(int distance, bool countSelf = false) {
		// The list is static and shared by all instances, so it is cleared before each build, and
		// ToArray then gives this instance its own array.
		cache.Clear();
		
		for(int i = -distance; i <= distance; i++) {
			for(int j = -distance; j <= distance; j++) {
				if(Mathf.Abs(i) + Mathf.Abs(j) <= distance) {
					// This condition is false only when i and j are both 0.
					if(countSelf || i != j || i != 0)
						cache.Add(new[] { i, j });
				}
			}
		}

        // Orders offsets by Manhattan distance so nearer cells come first.
        ListUtilities.SortBy(cache, coords => Mathf.Abs(coords[0]) + Mathf.Abs(coords[1]));

		relativeDirections = cache.ToArray();
	}
	
	static List<int[]> cache = new List<int[]>();
}

public class SelectionGridType_LeftRight : SelectionGridType
{
    public SelectionGridType_LeftRight()
    {
        relativeDirections = new int[2][]{
            new[] { -1, 0 },
            new[] { +1, 0 }
        };
    }
}

public class SelectionGridType_Up : SelectionGridType
{
    public SelectionGridType_Up()
    {
        relativeDirections = new int[1][]{
            new[] { 0, 1 }
        };
    }
}

public class SelectionGridType_Down : SelectionGridType
{
    public SelectionGridType_Down()
    {
        relativeDirections = new int[1][]{
            new[] { 0, -1 }
        };
    }
}

public class SelectionGridType_Left : SelectionGridType
{
    public SelectionGridType_Left()
    {
        relativeDirections = new int[1][]{
            new[] { -1, 0 }
        };
    }
}

public class SelectionGridType_Right : SelectionGridType
{
    public SelectionGridType_Right()
    {
        relativeDirections = new int[1][]{
            new[] { +1, 0 }
        };
    }
}

public class SelectionGridType_UpDown : SelectionGridType
{
    public SelectionGridType_UpDown()
    {
        relativeDirections = new int[2][]{
            new[] { 0, 1 },
            new[] { 0, -1 },
        };
    }
}

public class SelectionGridType_TrisAllH : SelectionGridType
{
    public SelectionGridType_TrisAllH()
    {
        // Three cells in a row, centred on the selection.
        relativeDirections = new int[3][]{
            new[] { -1, 0 },
            new[] { 0, 0 },
            new[] { +1, 0 }
        };
    }
}

public class SelectionGridType_TrisAllV : SelectionGridType
{
    public SelectionGridType_TrisAllV()
    {
        relativeDirections = new int[3][]{
            new[] { 0, -1 },
            new[] { 0, 0 },
            new[] { 0, 1 }
        };
    }
}

public class SelectionGridType_CrossAll : SelectionGridType
{
    public SelectionGridType_CrossAll()
    {
        // Same five offsets as CrossSelf, centre first.
        relativeDirections = new int[5][]{
            new[] { 0, 0 },
            new[] { -1, 0 },
            new[] { 0, 1 },
            new[] { +1, 0 },
            new[] { 0, -1 }
        };
    }
}

public class SelectionGridType_LineH : SelectionGridType
{
    public SelectionGridType_LineH()
    {
        int nRelativeDirections = 20;

        relativeDirections = new int[nRelativeDirections][];

        int aux = 0;
        // Runs i from -10 to 10 but bumps 0 to 1, so exactly 20 offsets fill the array: -10 to -1,
        // then 1 to 10, with the centre left out.
        for (int i = -nRelativeDirections / 2; i <= nRelativeDirections / 2; i++, aux++)
        {
            if (i == 0) i++;

            relativeDirections[aux] = new[] { i, 0 };
        }


    }
}

public class SelectionGridType_LineV : SelectionGridType
{
    public SelectionGridType_LineV()
    {
        int nRelativeDirections = 20;

        relativeDirections = new int[nRelativeDirections][];

        int aux = 0;
        // Same pattern as the horizontal line, on the y axis.
        for (int i = -nRelativeDirections / 2; i <= nRelativeDirections / 2; i++, aux++)
        {
            if (i == 0) i++;

            relativeDirections[aux] = new[] { 0, i };
        }


    }
}
