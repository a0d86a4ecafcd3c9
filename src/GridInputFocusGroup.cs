/*
 * Supplies the map terrain around the hovered placement cell as the eight navigation neighbours
 * for controller-driven building placement. It also switches input to the game action set instead
 * of the menu set.
 */
using UnityEngine;
using UI;

/// <summary>
/// Input Focus Group for the input-based building placement
/// </summary>
public class GridInputFocusGroup : InputFocusGroup<MapTerrain>
{
	public override StaticInput.ActionSetHandle ActionHandle
	{
		get
		{
			return StaticInput.ActionSetHandle.GameControls;
		}
	}

	protected override void RetrieveNeighs(ref MapTerrain left, ref MapTerrain right, ref MapTerrain up, ref MapTerrain down,
		ref MapTerrain downRight, ref MapTerrain downLeft, ref MapTerrain upRight, ref MapTerrain upLeft)
	{
		var current = Game.I.BuildingPlacementHandler.hoveredTerrain;
		// With nothing hovered, all eight refs keep what the caller passed in, which the base
		// Update sets to null, so no move is chosen.
		if (current == null)
		{
			return;
		}

		var cell = new Cell(current.cell.i, current.cell.j, 0, 0, null);

		// i grows to the right and j grows upward, so hovered (4,7) gives downRight (5,6). Any
		// neighbour outside the grid stays unset.
		if (Game.I.grid.IsInBounds(cell.i + 1, cell.j))
		{
			right = Game.I.mapController.GetTerrain(cell.i + 1, cell.j);
		}

		if (Game.I.grid.IsInBounds(cell.i - 1, cell.j))
		{
			left = Game.I.mapController.GetTerrain(cell.i - 1, cell.j);
		}

		if (Game.I.grid.IsInBounds(cell.i, cell.j + 1))
		{
			up = Game.I.mapController.GetTerrain(cell.i, cell.j + 1);
		}

		if (Game.I.grid.IsInBounds(cell.i, cell.j - 1))
		{
			down = Game.I.mapController.GetTerrain(cell.i, cell.j - 1);
		}

		if (Game.I.grid.IsInBounds(cell.i + 1, cell.j - 1))
		{
			downRight = Game.I.mapController.GetTerrain(cell.i + 1, cell.j - 1);
		}

		if (Game.I.grid.IsInBounds(cell.i - 1, cell.j - 1))
		{
			downLeft = Game.I.mapController.GetTerrain(cell.i - 1, cell.j - 1);
		}

		if (Game.I.grid.IsInBounds(cell.i + 1, cell.j + 1))
		{
			upRight = Game.I.mapController.GetTerrain(cell.i + 1, cell.j + 1);
		}

		if (Game.I.grid.IsInBounds(cell.i - 1, cell.j + 1))
		{
			upLeft = Game.I.mapController.GetTerrain(cell.i - 1, cell.j + 1);
		}
	}
}
