/*
 * Builds a rectangular board of Cell objects centred on the origin. It also creates four sentinel
 * cells for the space past each edge. Every cell is registered with an A* planner that links each
 * cell to itself and to its four orthogonal neighbours. Create must run before any lookup, because
 * the cells, the sentinels, the bounds and the planner stay unset until then; Init only calls it
 * when SKIP_GRID_GENERATION_AT_AWAKE is false. Queries convert between positions and indices,
 * collect cells by range, pattern or flood fill, and measure walking distance with per-pair
 * caches. The remaining methods pick random points inside, on or beyond the edges.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[DefaultExecutionOrder(-2000)]
public class Grid : MonoSingleton<Grid>
{
	public InputFocusGroupNonGeneric CreatureFocusGroup;

	public InputFocusGroupNonGeneric GridFocusGroup;

	/// <summary>
	/// Indexed [i, j], with i as the column growing east and j as the row growing north, which
	/// matches GetNeighbour treating N as j + 1.
	/// </summary>
	private Cell[,] cells;

	/// <summary>
	/// Four shared sentinels, one per side, stored in clockwiseOrder positions: 0 north, 1 east, 2
	/// south, 3 west, which is how GetOuterCellAt reads them.
	/// </summary>
	private Cell[] outerBorderCells;

	/// <summary>
	/// Grid dimensions in cells; Create reads them, and ChangedSize compares them with the sizes
	/// Create stored.
	/// </summary>
	[Header("Parameters")]
	public int gridSizeX;

	public int gridSizeY;

	/// <summary>
	/// 68 / 64 = 1.0625 and 50 / 64 = 0.78125, so these pixel sizes and CELL_SIZE_X/Y keep the same
	/// ratio at 64 pixels per world unit.
	/// </summary>
	public const int cellSizePixelsX = 68;

	public const int cellSizePixelsY = 50;

	/// <summary>
	/// Sizes recorded by the last Create.
	/// </summary>
	private int pastSizeX;

	private int pastSizeY;

	public const float CELL_SIZE_X = 1.0625f;

	public const float CELL_SIZE_Y = 0.78125f;

	public const float CELL_HALFSIZE_X = 0.53125f;

	public const float CELL_HALFSIZE_Y = 0.390625f;

	/// <summary>
	/// Index offsets set by Create: cell i has its centre at (i + START_X - 0.5) * CELL_SIZE_X,
	/// which centres the columns on x = 0, and START_Y does the same for rows.
	/// </summary>
	[Header("Computed")]
	public float START_X;

	public float START_Y;

	/// <summary>
	/// _gridBottom and _gridTop hold the y of the bottom and top row centres, not the outer edges;
	/// for 10 rows they are -3.515625 and 3.515625.
	/// </summary>
	private float _gridTop;

	private float _gridBottom;

	/// <summary>
	/// Copy of gridSizeX for static readers, updated only by Create.
	/// </summary>
	public static int StaticGridSizeX;

	/// <summary>
	/// While this is true, Init leaves the grid unbuilt and Create has to be called elsewhere.
	/// </summary>
	public static bool SKIP_GRID_GENERATION_AT_AWAKE = true;

	/// <summary>
	/// Outer edges of the whole grid in world units, set by Create; for 10 columns leftX is -5.3125
	/// and rightX is 5.3125.
	/// </summary>
	public float leftX;

	public float rightX;

	public float topY;

	public float bottomY;

	/// <summary>
	/// Four orthogonal directions in N, E, S, W order; RotateDirectionClockwise wraps by its
	/// length.
	/// </summary>
	public Direction[] clockwiseOrder;

	private AstarOnCells gridPathPlanner;

	/// <summary>
	/// Shared buffers: FindPathTo returns bestPath and the enum overload of GetNeighbours returns
	/// neighsCache, so each result is overwritten by the next call and must be copied if it is
	/// kept.
	/// </summary>
	private List<Cell> bestPath = new List<Cell>();

	private List<Cell> neighsCache = new List<Cell>();

	/// <summary>
	/// Walking distances under WalkGridDistance's pair key, one dictionary for land-only paths and
	/// one for paths allowed over water.
	/// </summary>
	public Dictionary<int, int> distanceCache = new Dictionary<int, int>();

	public Dictionary<int, int> distanceCacheWater = new Dictionary<int, int>();

	/// <summary>
	/// Share of each side's length used when picking random points, which leaves 15% of the side
	/// unused at each end.
	/// </summary>
	private float no_border_percent = 0.7f;

	/// <summary>
	/// How many cells beyond the edge the Outside and Hidden spawn points sit.
	/// </summary>
	public float out_n_tiles = 2f;

	public float hide_n_tiles = 3f;

	/// <summary>
	/// Distance reported for pairs with no path; WalkDistanceIn with a maxDistance of 10000 or more
	/// counts such pairs as in range.
	/// </summary>
	public const int UNREACHABLE = 10000;

	/// <summary>
	/// Shared pattern instances handed out by SelectionGridType(enum), so every caller receives the
	/// same object.
	/// </summary>
	public static readonly SelectionGridType SGT_Cross = new SelectionGridType_Cross();

	public static readonly SelectionGridType SGT_MAN1 = new SelectionGridType_Manhattan(1);

	public static readonly SelectionGridType SGT_MAN2 = new SelectionGridType_Manhattan(2);

	public static readonly SelectionGridType SGT_MAN3 = new SelectionGridType_Manhattan(3);

	public static readonly SelectionGridType SGT_MAN4 = new SelectionGridType_Manhattan(4);

	public static readonly SelectionGridType SGT_CrossSelf = new SelectionGridType_CrossSelf();

	public static readonly SelectionGridType SGT_Diagonal = new SelectionGridType_Diagonal();

	public static readonly SelectionGridType SGT_Square = new SelectionGridType_Square();

	public static readonly SelectionGridType SGT_Self = new SelectionGridType_Self();

	public static readonly SelectionGridType SGT_Left = new SelectionGridType_Left();

	public static readonly SelectionGridType SGT_Right = new SelectionGridType_Right();

	public static readonly SelectionGridType SGT_Up = new SelectionGridType_Up();

	public static readonly SelectionGridType SGT_Down = new SelectionGridType_Down();

	public static readonly SelectionGridType SGT_UpDown = new SelectionGridType_UpDown();

	public static readonly SelectionGridType SGT_LeftRight = new SelectionGridType_LeftRight();

	public static readonly SelectionGridType SGT_LineH = new SelectionGridType_LineH();

	public static readonly SelectionGridType SGT_LineV = new SelectionGridType_LineV();

	public static readonly SelectionGridType SGT_TrisAllH = new SelectionGridType_TrisAllH();

	public static readonly SelectionGridType SGT_TrisAllV = new SelectionGridType_TrisAllV();

	public static readonly SelectionGridType SGT_CrossAll = new SelectionGridType_CrossAll();

	/// <summary>
	/// Passed as allowWater by GetNeighboursForTraits.
	/// </summary>
	public static bool TRAITS_WORK_ON_WATER = true;

	/// <summary>
	/// True once gridSizeX or gridSizeY has been edited after the last Create.
	/// </summary>
	public bool ChangedSize => gridSizeX != pastSizeX || gridSizeY != pastSizeY;

	/// <summary>
	/// These read through Game.I.grid rather than this instance, so they follow the grid registered
	/// on Game.
	/// </summary>
	public static int GRID_SIZE_X => Game.I.grid.gridSizeX;

	public static int GRID_SIZE_Y => Game.I.grid.gridSizeY;

	public static float GRID_WIDTH => GRID_SIZE_X * CELL_SIZE_X;

	public static float GRID_HEIGHT => GRID_SIZE_Y * CELL_SIZE_Y;

	public float GRID_TOP => _gridTop;

	public float GRID_BOTTOM => _gridBottom;

	/// <summary>
	/// Points on the border at the middle of each side, because Create centres the grid on the
	/// origin.
	/// </summary>
	public Vector3 LEFT_BORDER_VECTOR => new Vector3(leftX, 0f, 0f);

	public Vector3 BOTTOM_BORDER_VECTOR => new Vector3(0f, bottomY, 0f);

	public Vector3 RIGHT_BORDER_VECTOR => new Vector3(rightX, 0f, 0f);

	public Vector3 TOP_BORDER_VECTOR => new Vector3(0f, topY, 0f);

	/// <summary>
	/// The daily recompute is hooked up whether or not the grid is built here.
	/// </summary>
	public void Init()
	{
		Game.I.onStartNewDay += RefreshPathfinding_RecomputeOnly;
		if (!SKIP_GRID_GENERATION_AT_AWAKE)
		{
			Create();
		}
	}

	/// <summary>
	/// Bounds and cells must exist before the planner is given GetAllCellsArray, and
	/// SetupPathfinding must follow so that links are made between existing nodes. Calling Create
	/// again builds new Cell objects, so references to earlier cells no longer match grid lookups.
	/// </summary>
	public void Create()
	{
		pastSizeX = gridSizeX;
		pastSizeY = gridSizeY;
		StaticGridSizeX = gridSizeX;
		Game.I.mapController.saveData.gridSizeX = gridSizeX;
		Game.I.mapController.saveData.gridSizeY = gridSizeY;
		Debug.Log($"Creating GRID with size {gridSizeX}x{gridSizeY}");
		// For 10 columns START_X is -4, so cell 0 centres at -4.5 * 1.0625 = -4.78125 and cell 9
		// at 4.78125. For 9 columns START_X is -3.5, so cell 0 centres at -4.25, half a cell
		// inside a leftX of -4.78125.
		START_X = -(gridSizeX / 2f - 1f);
		START_Y = -(gridSizeY / 2f - 1f);
		clockwiseOrder = new Direction[4]
		{
			Direction.N,
			Direction.E,
			Direction.S,
			Direction.W
		};
		_gridBottom = (0f + START_Y - 0.5f) * CELL_SIZE_Y;
		_gridTop = (gridSizeY - 1 + START_Y - 0.5f) * CELL_SIZE_Y;
		leftX = (0f - gridSizeX / 2f) * CELL_SIZE_X;
		rightX = gridSizeX / 2f * CELL_SIZE_X;
		topY = gridSizeY / 2f * CELL_SIZE_Y;
		bottomY = (0f - gridSizeY / 2f) * CELL_SIZE_Y;
		cells = new Cell[gridSizeX, gridSizeY];
		for (int i = 0; i < gridSizeX; i++)
		{
			for (int j = 0; j < gridSizeY; j++)
			{
				float x = (i + START_X - 0.5f) * CELL_SIZE_X;
				float y = (j + START_Y - 0.5f) * CELL_SIZE_Y;
				cells[i, j] = new Cell(i, j, x, y);
			}
		}
		// Sentinels take i = k and j = -1 with position (-1, -1) and are flagged isOuter, so
		// GetNeighbours skips its distance filter for them.
		outerBorderCells = new Cell[4];
		for (int k = 0; k < 4; k++)
		{
			outerBorderCells[k] = new Cell(k, -1, -1f, -1f)
			{
				isOuter = true
			};
		}
		gridPathPlanner = base.gameObject.GetOrAddComponent<AstarOnCells>();
		gridPathPlanner.Initialise();
		gridPathPlanner.AddItemsAsNodes(GetAllCellsArray());
		SetupPathfinding();
	}

	/// <summary>
	/// Runs on every onStartNewDay; it asks the building placement handler to recompute without
	/// clearing its cache and leaves this grid's distance caches untouched.
	/// </summary>
	private void RefreshPathfinding_RecomputeOnly()
	{
		Game.I.BuildingPlacementHandler.RecomputeDistances(clearCache: false, justComputeAdditive: false);
	}

	/// <summary>
	/// Rebuilds all links from scratch. DisconnectAll runs first, then every cell is linked to each
	/// cell within Manhattan distance 1, itself included, so no diagonal links are made here. Each
	/// pair is visited from both sides, which gives a Connect call in each direction.
	/// </summary>
	public void SetupPathfinding()
	{
		List<Cell> neighs = new List<Cell>(5);
		gridPathPlanner.DisconnectAll();
		for (int i = 0; i < cells.GetLength(0); i++)
		{
			for (int j = 0; j < cells.GetLength(1); j++)
			{
				Cell cell = cells[i, j];
				List<Cell> neighbours = GetNeighbours(neighs, cell, 1);
				for (int k = 0; k < neighbours.Count; k++)
				{
					Cell neighbour = neighbours[k];
					if (neighbour != null)
					{
						gridPathPlanner.Connect(cell, neighbour);
					}
				}
			}
		}
	}

	private bool CanWalkFromToNeighbour(Cell from, Cell to, bool considerBuildings)
	{
		MapController mapController = Game.I.mapController;
		return mapController.TerrainIsWalkableAt(from, considerBuildings) && mapController.TerrainIsWalkableAt(to, considerBuildings);
	}

	/// <summary>
	/// Out-of-range indices give null, or the sentinel for the side crossed when allowOuterCells is
	/// set.
	/// </summary>
	public Cell GetCellAt(int i, int j, bool allowOuterCells = false)
	{
		if (!IsInBounds(i, j))
		{
			if (allowOuterCells)
			{
				return GetOuterCellAt(i, j);
			}
			return null;
		}
		return cells[i, j];
	}

	/// <summary>
	/// Rows are checked before columns, so a corner such as (-1, -1) yields the south sentinel and
	/// (gridSizeX, gridSizeY) the north one; in-range indices give null.
	/// </summary>
	public Cell GetOuterCellAt(int i, int j)
	{
		if (j < 0)
		{
			return outerBorderCells[2];
		}
		if (j >= gridSizeY)
		{
			return outerBorderCells[0];
		}
		if (i < 0)
		{
			return outerBorderCells[3];
		}
		if (i >= gridSizeX)
		{
			return outerBorderCells[1];
		}
		return null;
	}

	/// <summary>
	/// Converts through PosToCellIndices, so a point exactly on rightX or topY maps to index
	/// gridSizeX or gridSizeY and counts as out of bounds.
	/// </summary>
	public bool IsInBounds(Vector3 villagePos)
	{
		return IsInBounds(PosToCellIndices(villagePos));
	}

	public bool IsInBounds(CellIndices cIndices)
	{
		return IsInBounds(cIndices.i, cIndices.j);
	}

	public bool IsInBounds(int i, int j)
	{
		return i >= 0 && i < gridSizeX && j >= 0 && j < gridSizeY;
	}

	public void StartSharedFindPath()
	{
		gridPathPlanner.SetBlockFuncSharing();
	}

	public void EndSharedFindPath()
	{
		gridPathPlanner.UnsetBlockFuncSharing();
	}

	/// <summary>
	/// Fills and returns the shared bestPath; without allowWater, minHeightAccepted is 1 instead of
	/// 0. WalkGridDistance reads an empty result as unreachable.
	/// </summary>
	public List<Cell> FindPathTo(Cell startCell, Cell targetCell, bool allowWater = false)
	{
		bestPath.Clear();
		int minHeightAccepted = (allowWater ? 0 : 1);
		gridPathPlanner.Compute(startCell, targetCell, bestPath, extendToEscape: true, useBlockFunctions: true, allowDiagonals: true, minHeightAccepted, allowWater);
		return bestPath;
	}

	/// <summary>
	/// Block test for paths allowed over water: watery terrain is never blocked, and any other
	/// terrain is blocked when TerrainIsWalkableAt rejects it.
	/// </summary>
	public static bool BlockFunc_AllowWater(Cell cell)
	{
		if (Game.I.mapController.GetTerrain(cell).Watery)
		{
			return false;
		}
		return !Game.I.mapController.TerrainIsWalkableAt(cell);
	}

	/// <summary>
	/// Land-only block test that blocks every cell TerrainIsWalkableAt rejects, with no exemption
	/// for water.
	/// </summary>
	public static bool BlockFunc_NoAllowWater(Cell cell)
	{
		return !Game.I.mapController.TerrainIsWalkableAt(cell);
	}

	public Cell[] GetAllCellsArray()
	{
		return GetCellsFromTo(0, -1, 0, -1);
	}

	public Cell[] GetCellRows(int start, int end)
	{
		return GetCellsFromTo(0, -1, start, end);
	}

	public Cell[] GetCellColumns(int start, int end)
	{
		return GetCellsFromTo(start, end, 0, -1);
	}

	/// <summary>
	/// A negative index counts from the end, so GetCellRow(-1) is the top row.
	/// </summary>
	public Cell[] GetCellRow(int at)
	{
		return GetCellsFromTo(0, -1, at, at);
	}

	public Cell[] GetCellColumn(int at)
	{
		return GetCellsFromTo(at, at, 0, -1);
	}

	/// <summary>
	/// Bounds are inclusive, and a negative bound counts back from the far edge, so -1 means the
	/// last index. Cells come out column by column, with i outer and j inner, so on an 8-row grid
	/// cell (i, j) of GetAllCellsArray sits at index i * 8 + j.
	/// </summary>
	public Cell[] GetCellsFromTo(int start_x, int end_x, int start_y, int end_y)
	{
		if (start_x < 0)
		{
			start_x = gridSizeX + start_x;
		}
		if (end_x < 0)
		{
			end_x = gridSizeX + end_x;
		}
		if (start_y < 0)
		{
			start_y = gridSizeY + start_y;
		}
		if (end_y < 0)
		{
			end_y = gridSizeY + end_y;
		}
		int width = end_x - start_x + 1;
		Cell[] result = new Cell[width * (end_y - start_y + 1)];
		int index = 0;
		for (int i = start_x; i <= end_x; i++)
		{
			for (int j = start_y; j <= end_y; j++)
			{
				result[index] = cells[i, j];
				index++;
			}
		}
		return result;
	}

	/// <summary>
	/// Adds nTimes to the enum's integer value and subtracts clockwiseOrder.Length at most once, so
	/// the result is below 4 only when value + nTimes is below 8; for example, a sum of 5 becomes
	/// 1.
	/// </summary>
	public Direction RotateDirectionClockwise(Direction dir, int nTimes)
	{
		dir += nTimes;
		if ((int)dir >= clockwiseOrder.Length)
		{
			dir -= clockwiseOrder.Length;
		}
		return dir;
	}

	/// <summary>
	/// Only the four orthogonal neighbours are tested, so a diagonal or distant cell, or the same
	/// cell, gives NONE.
	/// </summary>
	public Direction GetDirectionOfNeighbour(Cell startCell, Cell neighCell)
	{
		if (startCell == neighCell)
		{
			return Direction.NONE;
		}
		foreach (Direction dir in clockwiseOrder)
		{
			Cell neighbour = GetNeighbour(startCell, dir);
			if (neighbour == neighCell)
			{
				return dir;
			}
		}
		return Direction.NONE;
	}

	/// <summary>
	/// Picks the axis with the larger offset between the cells' pos values; equal magnitudes fall
	/// to the north/south branch, and a zero offset between distinct cells gives NONE.
	/// </summary>
	public Direction GetDirectionTowards(Cell startCell, Cell targetCell)
	{
		if (startCell == targetCell)
		{
			return Direction.NONE;
		}
		Vector2 offset = targetCell.pos - startCell.pos;
		if (Mathf.Abs(offset.x) > Mathf.Abs(offset.y))
		{
			if (offset.x > 0f)
			{
				return Direction.E;
			}
			if (offset.x < 0f)
			{
				return Direction.W;
			}
		}
		else
		{
			if (offset.y > 0f)
			{
				return Direction.N;
			}
			if (offset.y < 0f)
			{
				return Direction.S;
			}
		}
		return Direction.NONE;
	}

	/// <summary>
	/// Only N, E, S and W move; any other direction leaves the result null.
	/// </summary>
	public Cell GetNeighbour(Cell startCell, Direction dir, bool allowOuterCells = false)
	{
		Cell result = null;
		int i = startCell.i;
		int j = startCell.j;
		switch (dir)
		{
		case Direction.E:
			result = GetCellAt(i + 1, j, allowOuterCells);
			break;
		case Direction.N:
			result = GetCellAt(i, j + 1, allowOuterCells);
			break;
		case Direction.W:
			result = GetCellAt(i - 1, j, allowOuterCells);
			break;
		case Direction.S:
			result = GetCellAt(i, j - 1, allowOuterCells);
			break;
		}
		return result;
	}

	/// <summary>
	/// Same as GetNeighbours but into a fresh list, so the result survives later calls.
	/// </summary>
	public List<Cell> GetNeighboursNewList(Cell source, int max_range, int min_range = 0, bool allowOuterCells = false, bool selfToo = true)
	{
		List<Cell> neighs = new List<Cell>(5);
		return GetNeighbours(neighs, source, max_range, min_range, allowOuterCells, selfToo);
	}

	/// <summary>
	/// Scans the square of side 2 * max_range + 1 around source and keeps cells whose Manhattan
	/// distance lies in [min_range, max_range], which gives a diamond; max_range 1 with selfToo
	/// yields up to five cells. Sentinels skip the distance test because their i and j are not grid
	/// coordinates. With allowOuterCells, the same sentinel can be added several times, for example
	/// three times for a bottom-row source at range 1.
	/// </summary>
	public List<Cell> GetNeighbours(List<Cell> neighs, Cell source, int max_range, int min_range = 0, bool allowOuterCells = false, bool selfToo = true)
	{
		neighs.Clear();
		for (int i = -max_range; i <= max_range; i++)
		{
			for (int j = -max_range; j <= max_range; j++)
			{
				if (!selfToo && i == 0 && j == 0)
				{
					continue;
				}
				Cell cellAt = GetCellAt(source.i + i, source.j + j, allowOuterCells);
				if (cellAt != null)
				{
					int distance = Norm1Distance(source, cellAt);
					if (cellAt.isOuter || (distance <= max_range && distance >= min_range))
					{
						neighs.Add(cellAt);
					}
				}
			}
		}
		return neighs;
	}

	/// <summary>
	/// Grows a region outward from source ring by ring. Each pass looks within jumpRange Manhattan
	/// steps of the previous ring's newcomers and adds any cell that is not yet in the clump,
	/// passes condition and does not have Outer terrain. Source is included without testing
	/// condition. Growth stops when a ring adds nothing or the clump reaches maxNumber, and a
	/// maxNumber of 0 means no size cap. Reaching 100 rounds that still added cells without filling
	/// the clump throws.
	/// </summary>
	public List<Cell> GetClump(Cell source, int maxNumber, Func<Cell, bool> condition, int jumpRange)
	{
		List<Cell> ring = new List<Cell>();
		List<Cell> next = new List<Cell>();
		List<Cell> clump = new List<Cell>();
		clump.Add(source);
		ring.Add(source);
		int ringsLeft = 100;
		while (clump.Count < maxNumber || maxNumber == 0)
		{
			next.Clear();
			// Checking the count here, as well as in the inner break, stops the ring scan as soon
			// as maxNumber is reached.
			for (int r = ring.Count - 1; r >= 0 && clump.Count != maxNumber; r--)
			{
				int max_range = jumpRange;
				List<Cell> neighbours = GetNeighboursNewList(ring[r], max_range, 0, allowOuterCells: false, selfToo: false);
				for (int i = 0; i < neighbours.Count; i++)
				{
					Cell item = neighbours[i];
					// Contains scans the clump linearly, so each check costs time proportional to
					// the clump's current size.
					if (!clump.Contains(item) && condition(item) && !Game.I.mapController.GetTerrain(item).Outer)
					{
						clump.Add(item);
						next.Add(item);
						if (clump.Count == maxNumber)
						{
							break;
						}
					}
				}
			}
			ring.Clear();
			ring.AddRange(next);
			if (ring.Count == 0 || clump.Count == maxNumber)
			{
				break;
			}
			ringsLeft--;
			if (ringsLeft <= 0)
			{
				throw new Exception("SAFE GUARD REACHED!");
			}
		}
		return clump;
	}

	/// <summary>
	/// Maps an enum value to its shared pattern instance; G and any unlisted value give null.
	/// </summary>
	public static SelectionGridType SelectionGridType(SelectionGridTypeEnum gridTypeEnum)
	{
		SelectionGridType result = null;
		switch (gridTypeEnum)
		{
		case SelectionGridTypeEnum.X:
			result = SGT_Cross;
			break;
		case SelectionGridTypeEnum.Man1:
			result = SGT_MAN1;
			break;
		case SelectionGridTypeEnum.Man2:
			result = SGT_MAN2;
			break;
		case SelectionGridTypeEnum.Man3:
			result = SGT_MAN3;
			break;
		case SelectionGridTypeEnum.Man4:
			result = SGT_MAN4;
			break;
		case SelectionGridTypeEnum.X_Self:
			result = SGT_CrossSelf;
			break;
		case SelectionGridTypeEnum.Diagonal:
			result = SGT_Diagonal;
			break;
		case SelectionGridTypeEnum.S:
			result = SGT_Square;
			break;
		case SelectionGridTypeEnum.slf:
			result = SGT_Self;
			break;
		case SelectionGridTypeEnum.L:
			result = SGT_Left;
			break;
		case SelectionGridTypeEnum.R:
			result = SGT_Right;
			break;
		case SelectionGridTypeEnum.U:
			result = SGT_Up;
			break;
		case SelectionGridTypeEnum.D:
			result = SGT_Down;
			break;
		case SelectionGridTypeEnum.UD:
			result = SGT_UpDown;
			break;
		case SelectionGridTypeEnum.LR:
			result = SGT_LeftRight;
			break;
		case SelectionGridTypeEnum.LineH:
			result = SGT_LineH;
			break;
		case SelectionGridTypeEnum.LineV:
			result = SGT_LineV;
			break;
		case SelectionGridTypeEnum.TrisH:
			result = SGT_TrisAllH;
			break;
		case SelectionGridTypeEnum.TrisV:
			result = SGT_TrisAllV;
			break;
		case SelectionGridTypeEnum.X_All:
			result = SGT_CrossAll;
			break;
		}
		return result;
	}

	/// <summary>
	/// Trait lookups include the edge sentinels, apply the walking limit for Man2 to Man4, and
	/// allow water according to TRAITS_WORK_ON_WATER.
	/// </summary>
	public List<Cell> GetNeighboursForTraits(Cell source, SelectionGridTypeEnum gridTypeEnum)
	{
		return GetNeighbours(source, gridTypeEnum, allowOuterCells: true, considerWalkability: true, TRAITS_WORK_ON_WATER);
	}

	/// <summary>
	/// G returns every cell and never uses the pattern. Other values add each relative offset that
	/// resolves to a cell, in the pattern's order. With considerWalkability, Man2 to Man4 then drop
	/// cells whose walking distance from source exceeds 2, 3 or 4, always going through
	/// WalkGridDistance without a Manhattan pre-check.
	/// </summary>
	public List<Cell> GetNeighbours(Cell source, SelectionGridTypeEnum gridTypeEnum, bool allowOuterCells = false, bool considerWalkability = false, bool allowWater = false)
	{
		SelectionGridType selectionGridType = SelectionGridType(gridTypeEnum);
		neighsCache.Clear();
		if (gridTypeEnum == SelectionGridTypeEnum.G)
		{
			neighsCache.AddRange(GetAllCellsArray());
		}
		else
		{
			for (int i = 0; i < selectionGridType.relativeDirections.Length; i++)
			{
				int di = selectionGridType.relativeDirections[i][0];
				int dj = selectionGridType.relativeDirections[i][1];
				Cell cellAt = GetCellAt(source.i + di, source.j + dj, allowOuterCells);
				if (cellAt != null)
				{
					neighsCache.Add(cellAt);
				}
			}
		}
		if (considerWalkability && (gridTypeEnum == SelectionGridTypeEnum.Man2 || gridTypeEnum == SelectionGridTypeEnum.Man3 || gridTypeEnum == SelectionGridTypeEnum.Man4))
		{
			int maxWalkDistance = 0;
			switch (gridTypeEnum)
			{
			case SelectionGridTypeEnum.Man2:
				maxWalkDistance = 2;
				break;
			case SelectionGridTypeEnum.Man3:
				maxWalkDistance = 3;
				break;
			case SelectionGridTypeEnum.Man4:
				maxWalkDistance = 4;
				break;
			}
			// Iterating backwards keeps the remaining indices valid while RemoveAt shifts later
			// items.
			for (int k = neighsCache.Count - 1; k >= 0; k--)
			{
				Cell target = neighsCache[k];
				if (!WalkDistanceIn(source, target, maxWalkDistance, norm1optimization: false, allowWater))
				{
					neighsCache.RemoveAt(k);
				}
			}
		}
		return neighsCache;
	}

	/// <summary>
	/// Sum of the index differences; for example, (2, 3) to (5, 1) is 3 + 2 = 5.
	/// </summary>
	public int Norm1Distance(Cell source, Cell target)
	{
		return Math.Abs(source.i - target.i) + Math.Abs(source.j - target.j);
	}

	/// <summary>
	/// Entries are never evicted elsewhere in this class, so stored distances, UNREACHABLE
	/// included, persist until this runs.
	/// </summary>
	public void ClearDistanceCache()
	{
		distanceCache.Clear();
		distanceCacheWater.Clear();
	}

	/// <summary>
	/// The key packs the ordered pair as source.cacheIndex + 10000 * target.cacheIndex, so 12 and 3
	/// give 30012. Distinct pairs get distinct keys while every cacheIndex is below 10000, and (a,
	/// b) and (b, a) are cached separately. On a miss, path length minus one becomes the step
	/// count, so a three-cell path gives 2.
	/// </summary>
	public int WalkGridDistance(Cell source, Cell target, bool allowWater = false)
	{
		int key = source.cacheIndex + 10000 * target.cacheIndex;
		int value;
		if (!allowWater && distanceCache.TryGetValue(key, out value))
		{
			return value;
		}
		int valueWater;
		if (allowWater && distanceCacheWater.TryGetValue(key, out valueWater))
		{
			return valueWater;
		}
		List<Cell> path = FindPathTo(source, target, allowWater);
		int distance;
		if (path.Count == 0)
		{
			if (allowWater)
			{
				distanceCacheWater[key] = UNREACHABLE;
			}
			else
			{
				distanceCache[key] = UNREACHABLE;
			}
			return UNREACHABLE;
		}
		distance = path.Count - 1;
		if (allowWater)
		{
			distanceCacheWater[key] = distance;
		}
		else
		{
			distanceCache[key] = distance;
		}
		return distance;
	}

	/// <summary>
	/// With norm1optimization, a Manhattan distance above maxDistance returns false without
	/// pathfinding; otherwise the cached or computed walking distance decides.
	/// </summary>
	public bool WalkDistanceIn(Cell source, Cell target, int maxDistance, bool norm1optimization = true, bool allowWater = false)
	{
		if (norm1optimization && Game.I.grid.Norm1Distance(source, target) > maxDistance)
		{
			return false;
		}
		return WalkGridDistance(source, target, allowWater) <= maxDistance;
	}

	/// <summary>
	/// Inverse of Create's centre formula: x / CELL_SIZE_X - START_X + 1 is i + 0.5 at a cell
	/// centre, so flooring gives i. For 10 columns, x = -4.78125 gives -4.5 + 4 + 1 = 0.5, so i =
	/// 0. Indices outside the grid are returned unchanged.
	/// </summary>
	public CellIndices PosToCellIndices(Vector3 villagePos)
	{
		int i = Mathf.FloorToInt(villagePos.x / CELL_SIZE_X - START_X + 1f);
		int j = Mathf.FloorToInt(villagePos.y / CELL_SIZE_Y - START_Y + 1f);
		return new CellIndices(i, j);
	}

	/// <summary>
	/// Same arithmetic as PosToCellIndices, but points off the grid give null.
	/// </summary>
	public Cell PosToCell(Vector2 p)
	{
		int i = Mathf.FloorToInt(p.x / CELL_SIZE_X - START_X + 1f);
		int j = Mathf.FloorToInt(p.y / CELL_SIZE_Y - START_Y + 1f);
		return GetCellAt(i, j);
	}

	public Vector3 FixPosDepthOnGrid(Vector3 p, int extraPixelDepth = 0)
	{
		Vector3 localPos = p - Game.I.WorldPos;
		// rowFraction is 0 on the top row and 1 on the bottom row, relative to the world offset.
		// Lower cells therefore get a z further below WORLD_TOP_DEPTH and sort in front. This
		// relies on GRID_BOTTOM being -GRID_TOP, as Create guarantees.
		float rowFraction = 1f - (GRID_TOP + localPos.y) / (GRID_TOP - GRID_BOTTOM);
		p.z = Config.WORLD_TOP_DEPTH - Config.WORLD_TOP_TO_BOT * rowFraction;
		// extraPixelDepth moves z the same way a lower row does, by PER_PIXEL_DEPTH per pixel.
		p.z -= extraPixelDepth * Config.PER_PIXEL_DEPTH;
		return p;
	}

	/// <summary>
	/// Each coordinate is centre + 0.7 * (r * size - size / 2) for a random r, so with r from 0 to
	/// 1 on a 10-column grid, x spans ±0.7 * 5.3125 = ±3.71875.
	/// </summary>
	public Vector3 GetRandomInsidePoint()
	{
		float width = rightX - leftX;
		float centerX = (rightX + leftX) / 2f;
		float height = topY - bottomY;
		float centerY = (topY + bottomY) / 2f;
		return new Vector3(centerX + no_border_percent * (0f - width / 2f + CRandom.I.FloatCosmetic() * width), centerY + no_border_percent * (0f - height / 2f + CRandom.I.FloatCosmetic() * height), 0f);
	}

	/// <summary>
	/// Create sets leftX = -rightX, so the centre is 0 and a delta of 3 gives 3 * 1.0625 = 3.1875.
	/// </summary>
	public float GetXForCellFromCenter(int delta)
	{
		float centerX = (rightX + leftX) / 2f;
		return centerX + delta * CELL_SIZE_X;
	}

	public float GetYForCellFromCenter(int delta)
	{
		float centerY = (topY + bottomY) / 2f;
		return centerY + delta * CELL_SIZE_Y;
	}

	/// <summary>
	/// Inner points sit one cell inside the chosen edge, Outer points lie on it, Outside points sit
	/// out_n_tiles cells past it and Hidden points hide_n_tiles cells past it; each one takes its
	/// position along the side from the Outer version.
	/// </summary>
	public Vector3 GetRandomLeftInnerBorderPoint()
	{
		return GetRandomLeftOuterBorderPoint() + Vector3.right * CELL_SIZE_X;
	}

	public Vector3 GetRandomRightInnerBorderPoint()
	{
		return GetRandomRightOuterBorderPoint() + Vector3.left * CELL_SIZE_X;
	}

	public Vector3 GetRandomTopInnerBorderPoint()
	{
		return GetRandomTopOuterBorderPoint() + Vector3.down * CELL_SIZE_Y;
	}

	public Vector3 GetRandomBottomInnerBorderPoint()
	{
		return GetRandomBottomOuterBorderPoint() + Vector3.up * CELL_SIZE_Y;
	}

	/// <summary>
	/// Random position on the left edge line, limited to the middle 70% of the height.
	/// </summary>
	public Vector3 GetRandomLeftOuterBorderPoint()
	{
		float height = topY - bottomY;
		float centerY = (topY + bottomY) / 2f;
		return new Vector3(leftX, centerY + no_border_percent * (0f - height / 2f + CRandom.I.FloatCosmetic() * height), 0f);
	}

	public Vector3 GetRandomRightOuterBorderPoint()
	{
		float height = topY - bottomY;
		float centerY = (topY + bottomY) / 2f;
		return new Vector3(rightX, centerY + no_border_percent * (0f - height / 2f + CRandom.I.FloatCosmetic() * height), 0f);
	}

	public Vector3 GetRandomTopOuterBorderPoint()
	{
		float width = rightX - leftX;
		float centerX = (rightX + leftX) / 2f;
		return new Vector3(centerX + no_border_percent * (0f - width / 2f + CRandom.I.FloatCosmetic() * width), topY, 0f);
	}

	public Vector3 GetRandomBottomOuterBorderPoint()
	{
		float width = rightX - leftX;
		float centerX = (rightX + leftX) / 2f;
		return new Vector3(centerX + no_border_percent * (0f - width / 2f + CRandom.I.FloatCosmetic() * width), bottomY, 0f);
	}

	public Vector3 GetRandomLeftOutsideBorderPoint()
	{
		return GetRandomLeftOuterBorderPoint() + Vector3.left * (out_n_tiles * CELL_SIZE_X);
	}

	public Vector3 GetRandomRightOutsideBorderPoint()
	{
		return GetRandomRightOuterBorderPoint() + Vector3.right * (out_n_tiles * CELL_SIZE_X);
	}

	public Vector3 GetRandomTopOutsideBorderPoint()
	{
		return GetRandomTopOuterBorderPoint() + Vector3.up * (out_n_tiles * CELL_SIZE_Y);
	}

	public Vector3 GetRandomBottomOutsideBorderPoint()
	{
		return GetRandomBottomOuterBorderPoint() + Vector3.down * (out_n_tiles * CELL_SIZE_Y);
	}

	public Vector3 GetRandomLeftHiddenBorderPoint()
	{
		return GetRandomLeftOuterBorderPoint() + Vector3.left * (hide_n_tiles * CELL_SIZE_X);
	}

	public Vector3 GetRandomRightHiddenBorderPoint()
	{
		return GetRandomRightOuterBorderPoint() + Vector3.right * (hide_n_tiles * CELL_SIZE_X);
	}

	public Vector3 GetRandomTopHiddenBorderPoint()
	{
		return GetRandomTopOuterBorderPoint() + Vector3.up * (hide_n_tiles * CELL_SIZE_Y);
	}

	public Vector3 GetRandomBottomHiddenBorderPoint()
	{
		return GetRandomBottomOuterBorderPoint() + Vector3.down * (hide_n_tiles * CELL_SIZE_Y);
	}

	public Vector3 GetRandomInnerPoint(Direction outerDir)
	{
		return GetRandomInnerPoint(DirectionToSpawnPosition(outerDir));
	}

	/// <summary>
	/// Unmatched values return Vector3.zero, as do the Outer, Outside and Hidden overloads.
	/// </summary>
	public Vector3 GetRandomInnerPoint(SpawnPosition spawn)
	{
		Vector3 result = Vector3.zero;
		switch (spawn)
		{
		case SpawnPosition.TOP:
			result = GetRandomTopInnerBorderPoint();
			break;
		case SpawnPosition.LEFT:
			result = GetRandomLeftInnerBorderPoint();
			break;
		case SpawnPosition.BOTTOM:
			result = GetRandomBottomInnerBorderPoint();
			break;
		case SpawnPosition.RIGHT:
			result = GetRandomRightInnerBorderPoint();
			break;
		}
		return result;
	}

	public static Vector2 DirectionToVector2(Direction dir)
	{
		Vector2 result = Vector2.zero;
		switch (dir)
		{
		case Direction.E:
			result = Vector2.right;
			break;
		case Direction.W:
			result = Vector2.left;
			break;
		case Direction.N:
			result = Vector2.up;
			break;
		case Direction.S:
			result = Vector2.down;
			break;
		}
		return result;
	}

	/// <summary>
	/// NONE or any other value falls back to TOP.
	/// </summary>
	public SpawnPosition DirectionToSpawnPosition(Direction dir)
	{
		SpawnPosition result = SpawnPosition.TOP;
		switch (dir)
		{
		case Direction.E:
			result = SpawnPosition.RIGHT;
			break;
		case Direction.W:
			result = SpawnPosition.LEFT;
			break;
		case Direction.N:
			result = SpawnPosition.TOP;
			break;
		case Direction.S:
			result = SpawnPosition.BOTTOM;
			break;
		}
		return result;
	}

	public Vector3 GetRandomOuterPoint(Direction outerDir)
	{
		return GetRandomOuterPoint(DirectionToSpawnPosition(outerDir));
	}

	public Vector3 GetRandomOuterPoint(SpawnPosition spawn)
	{
		Vector3 result = Vector3.zero;
		switch (spawn)
		{
		case SpawnPosition.TOP:
			result = GetRandomTopOuterBorderPoint();
			break;
		case SpawnPosition.LEFT:
			result = GetRandomLeftOuterBorderPoint();
			break;
		case SpawnPosition.BOTTOM:
			result = GetRandomBottomOuterBorderPoint();
			break;
		case SpawnPosition.RIGHT:
			result = GetRandomRightOuterBorderPoint();
			break;
		}
		return result;
	}

	public Vector3 GetRandomOutsidePoint(Direction outerDir)
	{
		return GetRandomOutsidePoint(DirectionToSpawnPosition(outerDir));
	}

	public Vector3 GetRandomOutsidePoint(SpawnPosition spawn)
	{
		Vector3 result = Vector3.zero;
		switch (spawn)
		{
		case SpawnPosition.TOP:
			result = GetRandomTopOutsideBorderPoint();
			break;
		case SpawnPosition.LEFT:
			result = GetRandomLeftOutsideBorderPoint();
			break;
		case SpawnPosition.BOTTOM:
			result = GetRandomBottomOutsideBorderPoint();
			break;
		case SpawnPosition.RIGHT:
			result = GetRandomRightOutsideBorderPoint();
			break;
		}
		return result;
	}

	public Vector3 GetRandomHiddenPoint(Direction outerDir)
	{
		return GetRandomHiddenPoint(DirectionToSpawnPosition(outerDir));
	}

	public Vector3 GetRandomHiddenPoint(SpawnPosition spawn)
	{
		Vector3 result = Vector3.zero;
		switch (spawn)
		{
		case SpawnPosition.TOP:
			result = GetRandomTopHiddenBorderPoint();
			break;
		case SpawnPosition.LEFT:
			result = GetRandomLeftHiddenBorderPoint();
			break;
		case SpawnPosition.BOTTOM:
			result = GetRandomBottomHiddenBorderPoint();
			break;
		case SpawnPosition.RIGHT:
			result = GetRandomRightHiddenBorderPoint();
			break;
		}
		return result;
	}

	/// <summary>
	/// INSIDE ignores spawn, and an unlisted level returns Vector3.zero.
	/// </summary>
	public Vector3 GetRandomGridPoint(SpawnPosition spawn, SpawnLevel level)
	{
		Vector3 result = Vector3.zero;
		switch (level)
		{
		case SpawnLevel.INNER_BORDER:
			result = GetRandomInnerPoint(spawn);
			break;
		case SpawnLevel.OUTER_BORDER:
			result = GetRandomOuterPoint(spawn);
			break;
		case SpawnLevel.OUTSIDE:
			result = GetRandomOutsidePoint(spawn);
			break;
		case SpawnLevel.HIDDEN:
			result = GetRandomHiddenPoint(spawn);
			break;
		case SpawnLevel.INSIDE:
			result = GetRandomInsidePoint();
			break;
		}
		return result;
	}

	/// <summary>
	/// x covers the full grid width, and y is drawn with bottomY and bottomY - 5 as its bounds, a
	/// band below the bottom edge.
	/// </summary>
	public Vector3 GetRandomPointAtSea()
	{
		return new Vector3(CRandom.I.FloatCosmetic(leftX, rightX), CRandom.I.FloatCosmetic(bottomY, bottomY - 5f), 0f);
	}

	/// <summary>
	/// A strip 2 units wide just past the left edge, inset 1 unit from the top and bottom; the
	/// right forest mirrors it past rightX.
	/// </summary>
	public Vector3 GetRandomPointAtForestL()
	{
		return new Vector3(CRandom.I.FloatCosmetic(leftX - 2f, leftX), CRandom.I.FloatCosmetic(bottomY + 1f, topY - 1f), 0f);
	}

	public Vector3 GetRandomPointAtForestR()
	{
		return new Vector3(CRandom.I.FloatCosmetic(rightX, rightX + 2f), CRandom.I.FloatCosmetic(bottomY + 1f, topY - 1f), 0f);
	}

	/// <summary>
	/// Midpoint of the named side, because the other coordinate is the grid centre 0; NONE or any
	/// other value throws.
	/// </summary>
	public Vector3 DirToInnerBorderPos(Direction dir)
	{
		Vector3 result = Vector3.zero;
		switch (dir)
		{
		case Direction.N:
			result = TOP_BORDER_VECTOR;
			break;
		case Direction.E:
			result = RIGHT_BORDER_VECTOR;
			break;
		case Direction.S:
			result = BOTTOM_BORDER_VECTOR;
			break;
		case Direction.W:
			result = LEFT_BORDER_VECTOR;
			break;
		default:
			throw new ArgumentOutOfRangeException("dir", dir, null);
		}
		return result;
	}

	/// <summary>
	/// OUTSIDE scales the side midpoint by 1.5, so a rightX of 5.3125 becomes 7.96875; levels other
	/// than INNER_BORDER and OUTSIDE throw.
	/// </summary>
	public Vector3 GetMidPoint(Direction dir, SpawnLevel level)
	{
		Vector3 result = Vector3.zero;
		switch (level)
		{
		case SpawnLevel.INNER_BORDER:
			result = DirToInnerBorderPos(dir);
			break;
		case SpawnLevel.OUTSIDE:
			result = DirToInnerBorderPos(dir) * 1.5f;
			break;
		default:
			throw new ArgumentOutOfRangeException("level", level, null);
		}
		return result;
	}
}
