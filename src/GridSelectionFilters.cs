/*
 * Picks grid cells for an event. For the direction selector it first derives a random span along
 * one side of the grid and writes it into start and end. Every selector type then passes start,
 * end, radius and incomingDir to EventSelectorHelper.SelectOnGrid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GridSelectionFilters
{
    [Header("Selection - Grid")]
    public GridSelectorType gridSelectorType;
    public int start;
    public int end;
    public int radius;
    public bool random;
    public float sidePercentage;
    public float reachPercentage;

    public Direction incomingDir;
    public TerrainDefinition OuterTerrainRequired;
    public OutStructureDefinition OuterStructureRequired;

    public List<Cell> GetSelection()
    {
        if(gridSelectorType == GridSelectorType.direction)
        {
            // use the incoming dir variable ot determine the side
            int maxIndex = (incomingDir == Direction.W || incomingDir == Direction.S) ? Grid.GRID_SIZE_X : Grid.GRID_SIZE_Y;
            
            // calculate the length of the side limit by percentage
            int len = sidePercentage >= 1f ? Mathf.RoundToInt(sidePercentage) : Mathf.RoundToInt(maxIndex * sidePercentage);
            len = Mathf.Clamp(len, 0, maxIndex);
            start = CRandom.I.IntControlled(0, maxIndex - len);
            start = Mathf.Clamp(start, 0, maxIndex - 1);
            // Example: with maxIndex 10 and sidePercentage 0.3, len is 3, start is drawn with
            // bounds 0 and 7, and a start of 5 gives end 7. A sidePercentage of 1 or more is taken
            // as a cell count instead.
            end = start + len - 1;
        }
        return EventSelectorHelper.SelectOnGrid(gridSelectorType, start, end, radius, incomingDir);
    }
}
