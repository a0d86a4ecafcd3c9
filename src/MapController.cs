using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// The village map. For a new game it sizes and creates the Grid, then builds a tile (MapTerrain)
/// on every cell from the story's seed: the base terrain, the noise layers of GConfig laid one
/// over the other (the bounty and bonus layers are laid over the tile's own terrain), the clumps
/// of mapConfig, the eroded corners, the outer lands along a border and the river (each with
/// GConfig's chance); then the four sides of the outer ring (MapOuterTerrain) with
/// their structures, the spawn points, the sea and the side mists. The same seed always gives the
/// same map, so a save keeps the seed and what changed since (each tile's definition and data).
/// It answers what the game asks of the map: tiles and buildings at cells, walkability, the
/// neighbours traits look at, the sides reachable from the village, roads.
/// </summary>
public class MapController : MonoBehaviour, IClearable
{
    /// <summary>
    /// What the save keeps of the map beside the tiles' own data (MapControllerData).
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public bool generated;
        public int gridSizeX;
        public int gridSizeY;
        public int seed;
        public int attempt;
        public int[] terrainDefIDs = new int[0];
    }

    private const int MAX_GENERATION_ATTEMPTS = 5;

    private const float FRAME_BUDGET_MS = 8f;

    public SaveData saveData = new SaveData();

    [Header("Generation")]
    public MapConfig mapConfig = new MapConfig();

    public int defaultGridSizeX = 10;

    public int defaultGridSizeY = 8;

    [Tooltip("Share of inner tiles that must be buildable, else the map is made again (GConfig.checkEnoughTiles)")]
    public float minBuildableShare = 0.5f;

    [Header("Computed")]
    public Cell villageCenterCell;

    private readonly List<MapTerrain> innerTerrains = new List<MapTerrain>();

    private MapTerrain[,] terrainsGrid = new MapTerrain[0, 0];

    private readonly MapOuterTerrain[] outerTerrains = new MapOuterTerrain[4];

    private readonly bool[] reachableBorders = new bool[4];

    private Transform mapRoot;

    private RoadController roadController;

    private List<TerrainDefinition> allDefinitions;

    private static readonly Stopwatch frameWatch = Stopwatch.StartNew();

    private static int watchedFrame = -1;

    private static double frameStartMs;

    private void OnDestroy()
    {
        if (Game.I != null)
        {
            Game.I.onStartNewDay -= OnStartNewDay;
        }
    }

    #region Frame budget

    /// <summary>
    /// True once the current frame has spent its budget (times factor): long jobs yield a frame
    /// then, so they are spread over several frames.
    /// </summary>
    public static bool SCheckFrameElapsed(float factor)
    {
        double now = frameWatch.Elapsed.TotalMilliseconds;
        if (Time.frameCount != watchedFrame)
        {
            watchedFrame = Time.frameCount;
            frameStartMs = now;
        }
        return now - frameStartMs > FRAME_BUDGET_MS * factor;
    }

    public bool CheckFrameElapsed(float factor)
    {
        return SCheckFrameElapsed(factor);
    }

    #endregion

    #region New game and load

    /// <summary>
    /// Builds the map of a new story from the seed of the game's random numbers.
    /// </summary>
    public IEnumerator InitialiseNewGameStartCO()
    {
        Clear();
        int seed = Game.I.cRandom != null ? Game.I.cRandom.Seed : CRandom.I.Seed;
        SetupGrid(0, 0);
        int attempt = 0;
        while (true)
        {
            yield return BuildMapCO(seed, attempt);
            if (!GConfig.I.checkEnoughTiles || attempt >= MAX_GENERATION_ATTEMPTS - 1 || HasEnoughBuildableTiles())
            {
                break;
            }
            Debug.Log($"[Map] Too few buildable tiles with seed {seed}, attempt {attempt}: making it again");
            attempt++;
        }
        saveData.generated = true;
        saveData.seed = seed;
        saveData.attempt = attempt;
        RefreshSaveDefIDs();
        FinishMap();
    }

    /// <summary>
    /// After a load: the map of the saved seed is made again, then each tile takes its saved
    /// definition and data (terrainsData is ordered as GetAllInnerTerrains). A save without a map
    /// gets a new one.
    /// </summary>
    public IEnumerator LoadFromSaveDataCO(MapTerrainSaveData[] terrainsData)
    {
        if (!saveData.generated)
        {
            yield return InitialiseNewGameStartCO();
            yield break;
        }
        SaveData loaded = saveData;
        ClearMap();
        SetupGrid(loaded.gridSizeX, loaded.gridSizeY);
        yield return BuildMapCO(loaded.seed, loaded.attempt);
        saveData = loaded;

        for (int k = 0; k < innerTerrains.Count; k++)
        {
            TerrainDefinition def = null;
            if (loaded.terrainDefIDs != null && k < loaded.terrainDefIDs.Length)
            {
                def = GetTerrainDefinitionByID(loaded.terrainDefIDs[k]);
            }
            MapTerrainSaveData data = terrainsData != null && k < terrainsData.Length ? terrainsData[k] : null;
            innerTerrains[k].LoadSaveData(def, data);
            if (SCheckFrameElapsed(1f))
            {
                yield return null;
            }
        }
        RefreshSaveDefIDs();
        FinishMap();
    }

    /// <summary>
    /// The grid takes the given size (else its own, else the default one) and its cells are made.
    /// </summary>
    private void SetupGrid(int sizeX, int sizeY)
    {
        Grid grid = Game.I.grid;
        grid.gridSizeX = sizeX > 0 ? sizeX : (grid.gridSizeX > 0 ? grid.gridSizeX : defaultGridSizeX);
        grid.gridSizeY = sizeY > 0 ? sizeY : (grid.gridSizeY > 0 ? grid.gridSizeY : defaultGridSizeY);
        grid.Create();
    }

    private void FinishMap()
    {
        Game.I.onStartNewDay -= OnStartNewDay;
        Game.I.onStartNewDay += OnStartNewDay;
        Game.I.grid.ClearDistanceCache();
        Game.I.grid.SetupPathfinding();
        RefreshReachableBorders(false, false, true);
        PlaceWorldViews();
    }

    private bool HasEnoughBuildableTiles()
    {
        if (innerTerrains.Count == 0)
        {
            return false;
        }
        int buildable = 0;
        for (int k = 0; k < innerTerrains.Count; k++)
        {
            TerrainDefinition def = innerTerrains[k].Definition;
            if (def != null && def.buildable && !def.outer)
            {
                buildable++;
            }
        }
        return buildable >= minBuildableShare * innerTerrains.Count;
    }

    #endregion

    #region Generation

    /// <summary>
    /// Makes every tile from the seed (attempt gives another map from the same seed). Only the
    /// map's own random numbers are used, so the game's rolls are left as they are.
    /// </summary>
    private IEnumerator BuildMapCO(int seed, int attempt)
    {
        ClearMap();
        Grid grid = Game.I.grid;
        CRandom rnd = new CRandom();
        rnd.Seed = seed + attempt * 7919;

        EnsureMapRoot();
        int sizeX = grid.gridSizeX;
        int sizeY = grid.gridSizeY;
        terrainsGrid = new MapTerrain[sizeX, sizeY];

        // The base terrain everywhere, then the layers.
        TerrainDefinition baseDef = GetBaseDefinition();
        TerrainDefinition[,] defs = new TerrainDefinition[sizeX, sizeY];
        int[,] heights = new int[sizeX, sizeY];
        List<TerrainDefinition>[,] overlays = new List<TerrainDefinition>[sizeX, sizeY];
        for (int i = 0; i < sizeX; i++)
        {
            for (int j = 0; j < sizeY; j++)
            {
                defs[i, j] = baseDef;
                heights[i, j] = HeightOf(baseDef, 1);
            }
        }

        GConfig config = GConfig.I;
        MapNoiseLayer[] mainLayers = new MapNoiseLayer[]
        {
            config.grassLayer, config.forestLayer, config.lakeLayer, config.mountainLayer, config.wetlandsLayer
        };
        for (int k = 0; k < mainLayers.Length; k++)
        {
            ApplyLayer(mainLayers[k], rnd, sizeX, sizeY, (i, j, def) =>
            {
                defs[i, j] = def;
                heights[i, j] = HeightOf(def, 1);
            });
        }
        ApplyLayer(config.highTerrainLayer, rnd, sizeX, sizeY, (i, j, def) =>
        {
            defs[i, j] = def;
            heights[i, j] = HeightOf(def, 2);
        });
        List<MapNoiseLayer> overlayLayers = new List<MapNoiseLayer> { config.bountyLayer };
        if (config.bonusLayers != null)
        {
            overlayLayers.AddRange(config.bonusLayers);
        }
        for (int k = 0; k < overlayLayers.Count; k++)
        {
            ApplyLayer(overlayLayers[k], rnd, sizeX, sizeY, (i, j, def) =>
            {
                if (overlays[i, j] == null)
                {
                    overlays[i, j] = new List<TerrainDefinition>();
                }
                if (!overlays[i, j].Contains(def))
                {
                    overlays[i, j].Add(def);
                }
            });
        }

        if (config.createRandomClumps)
        {
            ApplyClumps(rnd, defs, heights, sizeX, sizeY);
        }

        // The outer ring: one terrain per side, the sea to the south.
        TerrainDefinition[] sideDefs = ChooseOuterDefinitions(rnd);
        ErodeCorners(rnd, defs, heights, sideDefs, sizeX, sizeY, config.erodeCorners);
        if (config.forcedOuterLands && rnd.RollControlled(config.outerLandsChance))
        {
            CreateOuterLands(rnd, defs, heights, sideDefs, sizeX, sizeY);
        }
        if (config.createRiver && rnd.RollControlled(config.riverChance))
        {
            CreateRiver(rnd, defs, heights, sizeX, sizeY);
        }

        // The tiles.
        for (int i = 0; i < sizeX; i++)
        {
            for (int j = 0; j < sizeY; j++)
            {
                Cell cell = grid.GetCellAt(i, j);
                MapTerrain terrain = CreateTerrain(cell, defs[i, j], heights[i, j]);
                // Nothing is laid over water or over the outer terrain of an eroded corner.
                if (overlays[i, j] != null && defs[i, j] != null && !defs[i, j].isWater && !defs[i, j].outer)
                {
                    for (int k = 0; k < overlays[i, j].Count; k++)
                    {
                        terrain.AddDefinition(overlays[i, j][k]);
                    }
                }
                terrainsGrid[i, j] = terrain;
                innerTerrains.Add(terrain);
            }
            if (SCheckFrameElapsed(1f))
            {
                yield return null;
            }
        }

        CreateOuterTerrains(rnd, sideDefs);
        ChooseSpawnPoints();
    }

    private static int HeightOf(TerrainDefinition def, int landHeight)
    {
        return def != null && def.isWater ? 0 : landHeight;
    }

    /// <summary>
    /// Calls apply on each cell where the layer's noise passes its threshold. The layer's random
    /// parts (frequency, threshold, phase, focus) are rolled once per layer.
    /// </summary>
    private void ApplyLayer(MapNoiseLayer layer, CRandom rnd, int sizeX, int sizeY, Action<int, int, TerrainDefinition> apply)
    {
        if (layer == null || !layer.enabled || layer.TerrainDef == null)
        {
            return;
        }
        GConfig config = GConfig.I;
        Vector2 freq = new Vector2(layer.freq.x + layer.rndFreq.x * rnd.Float(-1f, 1f),
            layer.freq.y + layer.rndFreq.y * rnd.Float(-1f, 1f));
        float threshold = layer.threshold + layer.rndThreshold * rnd.Float(-1f, 1f)
            + config.terrainRndOffset * rnd.Float(-1f, 1f);
        float phaseRange = config.useMoreVariedSeed ? 1000f : 100f;
        Vector2 phase = layer.randomPhase
            ? new Vector2(rnd.Float(0f, phaseRange), rnd.Float(0f, phaseRange))
            : layer.phase;
        Vector2 focus = new Vector2(layer.offCenterFocus.x + layer.rndOffCenterFocus.x * rnd.Float(-1f, 1f),
            layer.offCenterFocus.y + layer.rndOffCenterFocus.y * rnd.Float(-1f, 1f));
        bool focused = focus != Vector2.zero;
        Vector2 direction = layer.direction == Vector2.zero ? Vector2.zero : layer.direction.normalized;

        for (int i = 0; i < sizeX; i++)
        {
            for (int j = 0; j < sizeY; j++)
            {
                // u and v go from -1 to 1 across the grid.
                float u = (i + 0.5f) / sizeX * 2f - 1f;
                float v = (j + 0.5f) / sizeY * 2f - 1f;
                float value = Mathf.PerlinNoise(i * freq.x + phase.x, j * freq.y + phase.y);
                if (focused)
                {
                    value -= 0.5f * (new Vector2(u, v) - focus).magnitude;
                }
                if (direction != Vector2.zero)
                {
                    value += 0.5f * layer.directionFocus * (u * direction.x + v * direction.y);
                }
                if (value > threshold)
                {
                    apply(i, j, layer.TerrainDef);
                }
            }
        }
    }

    /// <summary>
    /// Each clump of mapConfig grows from random tiles (of its base definitions, when given) to a
    /// random size.
    /// </summary>
    private void ApplyClumps(CRandom rnd, TerrainDefinition[,] defs, int[,] heights, int sizeX, int sizeY)
    {
        if (mapConfig == null || mapConfig.clumps == null)
        {
            return;
        }
        Grid grid = Game.I.grid;
        for (int c = 0; c < mapConfig.clumps.Count; c++)
        {
            MapClumpConfig clump = mapConfig.clumps[c];
            if (clump == null || clump.terrainDef == null)
            {
                continue;
            }
            int nClumps = rnd.Int(clump.minClumps, clump.maxClumps + 1);
            for (int n = 0; n < nClumps; n++)
            {
                Cell source = grid.GetCellAt(rnd.Int(sizeX), rnd.Int(sizeY));
                if (!clump.CanGrowOn(defs[source.i, source.j]))
                {
                    continue;
                }
                int size = rnd.Int(clump.minSize, clump.maxSize + 1) + GConfig.I.terrainAddedClumpSize;
                Cell[] cells = GrowClump(grid, source, size, clump.jumpRange, cell => clump.CanGrowOn(defs[cell.i, cell.j]));
                for (int k = 0; k < cells.Length; k++)
                {
                    defs[cells[k].i, cells[k].j] = clump.terrainDef;
                    heights[cells[k].i, cells[k].j] = HeightOf(clump.terrainDef, 1);
                }
            }
        }
    }

    /// <summary>
    /// Grows a clump ring by ring from the source (Grid.GetClump, which needs the tiles, is left
    /// to the game; here only the definitions being chosen are looked at).
    /// </summary>
    private static Cell[] GrowClump(Grid grid, Cell source, int maxNumber, int jumpRange, Func<Cell, bool> condition)
    {
        List<Cell> clump = new List<Cell> { source };
        List<Cell> ring = new List<Cell> { source };
        while (ring.Count > 0 && clump.Count < maxNumber)
        {
            List<Cell> next = new List<Cell>();
            for (int r = 0; r < ring.Count && clump.Count < maxNumber; r++)
            {
                List<Cell> neighs = grid.GetNeighboursNewList(ring[r], Mathf.Max(1, jumpRange), 1, false, false);
                for (int k = 0; k < neighs.Count && clump.Count < maxNumber; k++)
                {
                    Cell cell = neighs[k];
                    if (!clump.Contains(cell) && condition(cell))
                    {
                        clump.Add(cell);
                        next.Add(cell);
                    }
                }
            }
            ring = next;
        }
        return clump.ToArray();
    }

    /// <summary>
    /// The terrain of each side (N, E, S, W): the sea to the south when there is a watery outer
    /// terrain; the other sides take the outer land terrains (chosen at random when the outer
    /// terrains are dynamic).
    /// </summary>
    private TerrainDefinition[] ChooseOuterDefinitions(CRandom rnd)
    {
        List<TerrainDefinition> outerLand = new List<TerrainDefinition>();
        List<TerrainDefinition> outerWater = new List<TerrainDefinition>();
        List<TerrainDefinition> all = GetAllTerrainDefinitions();
        for (int k = 0; k < all.Count; k++)
        {
            if (all[k] != null && all[k].outer)
            {
                (all[k].isWater ? outerWater : outerLand).Add(all[k]);
            }
        }
        if (outerLand.Count == 0)
        {
            outerLand.AddRange(outerWater);
        }
        TerrainDefinition[] sides = new TerrainDefinition[4];
        for (int d = 0; d < 4; d++)
        {
            if ((Direction)d == Direction.S && outerWater.Count > 0)
            {
                sides[d] = outerWater[0];
            }
            else if (outerLand.Count > 0)
            {
                sides[d] = GConfig.I.dynamicOuterTerrains ? outerLand[rnd.Int(outerLand.Count)] : outerLand[0];
            }
        }
        return sides;
    }

    /// <summary>
    /// About nCells tiles in all, near the four corners, turn into the outer terrain of the
    /// neighbouring west or east side, so the village is not a plain rectangle.
    /// </summary>
    private static void ErodeCorners(CRandom rnd, TerrainDefinition[,] defs, int[,] heights, TerrainDefinition[] sideDefs,
        int sizeX, int sizeY, int nCells)
    {
        if (nCells <= 0)
        {
            return;
        }
        int perCorner = nCells / 4;
        int[] cornersI = { 0, sizeX - 1, 0, sizeX - 1 };
        int[] cornersJ = { 0, 0, sizeY - 1, sizeY - 1 };
        for (int c = 0; c < 4; c++)
        {
            TerrainDefinition def = sideDefs[cornersI[c] == 0 ? (int)Direction.W : (int)Direction.E];
            if (def == null || perCorner <= 0)
            {
                continue;
            }
            // The tiles nearest the corner, with some jitter so corners differ.
            List<KeyValuePair<float, Vector2Int>> candidates = new List<KeyValuePair<float, Vector2Int>>();
            for (int i = 0; i < sizeX; i++)
            {
                for (int j = 0; j < sizeY; j++)
                {
                    float d = Mathf.Abs(i - cornersI[c]) + Mathf.Abs(j - cornersJ[c]) + rnd.Float(0f, 1.5f);
                    candidates.Add(new KeyValuePair<float, Vector2Int>(d, new Vector2Int(i, j)));
                }
            }
            candidates.Sort((a, b) => a.Key.CompareTo(b.Key));
            int n = Mathf.Min(perCorner, Mathf.Max(0, sizeX * sizeY / 8));
            for (int k = 0; k < n; k++)
            {
                Vector2Int p = candidates[k].Value;
                defs[p.x, p.y] = def;
                heights[p.x, p.y] = HeightOf(def, 1);
            }
        }
    }

    /// <summary>
    /// The tiles along one land border (north, east or west) take that side's outer terrain; a
    /// walkable one turns into the forest layer's terrain when GConfig.replaceOuterWalkableWithForest.
    /// </summary>
    private static void CreateOuterLands(CRandom rnd, TerrainDefinition[,] defs, int[,] heights, TerrainDefinition[] sideDefs,
        int sizeX, int sizeY)
    {
        Direction[] sides = { Direction.N, Direction.E, Direction.W };
        Direction side = sides[rnd.Int(sides.Length)];
        TerrainDefinition def = sideDefs[(int)side];
        if (def.walkable && GConfig.I.replaceOuterWalkableWithForest)
        {
            def = GConfig.I.forestLayer.TerrainDef;
        }
        for (int i = 0; i < sizeX; i++)
        {
            for (int j = 0; j < sizeY; j++)
            {
                if ((side == Direction.N && j == sizeY - 1) || (side == Direction.E && i == sizeX - 1) || (side == Direction.W && i == 0))
                {
                    defs[i, j] = def;
                    heights[i, j] = HeightOf(def, 1);
                }
            }
        }
    }

    /// <summary>
    /// A river of the lake's terrain flows from a tile of the north border down to the sea, turning
    /// a tile aside now and then.
    /// </summary>
    private void CreateRiver(CRandom rnd, TerrainDefinition[,] defs, int[,] heights, int sizeX, int sizeY)
    {
        TerrainDefinition water = FindInnerWaterDefinition();
        int i = rnd.Int(sizeX);
        for (int j = sizeY - 1; j >= 0; j--)
        {
            defs[i, j] = water;
            heights[i, j] = 0;
            i = Mathf.Clamp(i + rnd.Int(-1, 2), 0, sizeX - 1);
            defs[i, j] = water;
            heights[i, j] = 0;
        }
    }

    private MapTerrain CreateTerrain(Cell cell, TerrainDefinition def, int height)
    {
        GameObject go = new GameObject($"T_{cell.i}_{cell.j}");
        go.transform.SetParent(mapRoot, false);
        Vector3 worldPos = Game.I.WorldPos + new Vector3(cell.pos.x, cell.pos.y, 0f);
        go.transform.position = Game.I.grid.FixPosDepthOnGrid(worldPos, MapTerrain.BASE_TERRAIN_DEPTH);

        GameObject tileGo = new GameObject("Tile");
        tileGo.transform.SetParent(go.transform, false);
        tileGo.AddComponent<ColorizedTile>();

        MapTerrain terrain = go.AddComponent<MapTerrain>();
        terrain.Initialise(cell, def, height);
        return terrain;
    }

    /// <summary>
    /// One outer terrain per side; a structure stands on a side with GConfig's chance.
    /// </summary>
    private void CreateOuterTerrains(CRandom rnd, TerrainDefinition[] sideDefs)
    {
        Grid grid = Game.I.grid;
        List<OutStructureDefinition> structureDefs = DataLoader.LoadAll<OutStructureDefinition>();
        for (int d = 0; d < 4; d++)
        {
            Direction side = (Direction)d;
            GameObject go = new GameObject();
            go.transform.SetParent(mapRoot, false);
            go.transform.localPosition = grid.GetMidPoint(side, SpawnLevel.OUTSIDE);
            MapOuterTerrain outer = go.AddComponent<MapOuterTerrain>();
            outer.Initialise(side, grid.GetOuterCellAt(OuterCellI(grid, side), OuterCellJ(grid, side)), sideDefs[d]);
            outerTerrains[d] = outer;

            if (structureDefs.Count > 0 && rnd.RollControlled(GConfig.I.outStructureChance))
            {
                OutStructureDefinition def = structureDefs[rnd.Int(structureDefs.Count)];
                GameObject structureGo = new GameObject();
                structureGo.transform.SetParent(go.transform, false);
                OutStructure structure = structureGo.AddComponent<OutStructure>();
                structure.Initialise(def, outer);
                outer.outStructures.Add(structure);
            }
        }
    }

    private static int OuterCellI(Grid grid, Direction side)
    {
        switch (side)
        {
            case Direction.E: return grid.gridSizeX;
            case Direction.W: return -1;
            default: return 0;
        }
    }

    private static int OuterCellJ(Grid grid, Direction side)
    {
        switch (side)
        {
            case Direction.N: return grid.gridSizeY;
            case Direction.S: return -1;
            default: return 0;
        }
    }

    /// <summary>
    /// The village starts at the buildable, walkable tile nearest the middle of the grid.
    /// </summary>
    private void ChooseSpawnPoints()
    {
        villageCenterCell = null;
        Grid grid = Game.I.grid;
        float midI = (grid.gridSizeX - 1) / 2f;
        float midJ = (grid.gridSizeY - 1) / 2f;
        float best = float.MaxValue;
        for (int k = 0; k < innerTerrains.Count; k++)
        {
            MapTerrain t = innerTerrains[k];
            if (t.Definition == null || !t.Definition.buildable || t.Definition.outer || !t.Definition.walkable)
            {
                continue;
            }
            float d = Mathf.Abs(t.cell.i - midI) + Mathf.Abs(t.cell.j - midJ);
            if (d < best)
            {
                best = d;
                villageCenterCell = t.cell;
            }
        }
    }

    /// <summary>
    /// Where arrivals from a side enter the village: the walkable tile of that border nearest its
    /// middle (null when the whole border is blocked).
    /// </summary>
    public Cell GetSpawnCell(Direction side)
    {
        Grid grid = Game.I.grid;
        Cell[] border;
        switch (side)
        {
            case Direction.N: border = grid.GetCellRow(grid.gridSizeY - 1); break;
            case Direction.S: border = grid.GetCellRow(0); break;
            case Direction.E: border = grid.GetCellColumn(grid.gridSizeX - 1); break;
            case Direction.W: border = grid.GetCellColumn(0); break;
            default: return villageCenterCell;
        }
        Cell best = null;
        float bestD = float.MaxValue;
        float mid = (border.Length - 1) / 2f;
        for (int k = 0; k < border.Length; k++)
        {
            if (!TerrainIsWalkableAt(border[k], true))
            {
                continue;
            }
            float d = Mathf.Abs(k - mid);
            if (d < bestD)
            {
                bestD = d;
                best = border[k];
            }
        }
        return best;
    }

    /// <summary>
    /// The sea below the village, the edge objects and the mists on its sides follow the grid.
    /// </summary>
    private void PlaceWorldViews()
    {
        Grid grid = Game.I.grid;
        SeaCreator sea = FindObjectOfType<SeaCreator>();
        if (sea == null)
        {
            GameObject seaGo = new GameObject("Sea");
            seaGo.transform.SetParent(mapRoot, false);
            sea = seaGo.AddComponent<SeaCreator>();
        }
        sea.transform.localPosition = new Vector3(0f, grid.bottomY, 0f);
        if (sea.seaPanel == null)
        {
            GameObject panelGo = new GameObject("SeaPanel");
            panelGo.transform.SetParent(sea.transform.parent != null ? sea.transform.parent : mapRoot, false);
            sea.seaPanel = panelGo.AddComponent<ColoredPanel>();
        }
        MapOuterTerrain south = outerTerrains[(int)Direction.S];
        if (south != null && south.Definition != null && south.Definition.isWater)
        {
            sea.seaTerrainDef = south.Definition;
        }
        if (sea.lakeTerrainDef == null)
        {
            sea.lakeTerrainDef = FindInnerWaterDefinition();
        }
        if (sea.seaTerrainDef != null && sea.lakeTerrainDef != null)
        {
            sea.RestoreSeaColor();
        }

        WorldReposition edges = FindObjectOfType<WorldReposition>();
        if (edges != null && edges.leftGo != null && edges.rightGo != null && edges.topGo != null && edges.bottomGo != null)
        {
            edges.Reposition();
        }

        SideMistsController mists = Game.I.SideMistsController;
        if (mists != null)
        {
            if (mists.leftPivot != null)
            {
                mists.leftPivot.transform.localPosition = new Vector3(grid.leftX, 0f, 0f);
            }
            if (mists.rightPivot != null)
            {
                mists.rightPivot.transform.localPosition = new Vector3(grid.rightX, 0f, 0f);
            }
            if (mists.upPivot != null)
            {
                mists.upPivot.transform.localPosition = new Vector3(0f, grid.topY, 0f);
            }
            mists.MoveBack();
        }
    }

    private TerrainDefinition FindInnerWaterDefinition()
    {
        if (GConfig.I.lakeLayer != null && GConfig.I.lakeLayer.TerrainDef != null)
        {
            return GConfig.I.lakeLayer.TerrainDef;
        }
        List<TerrainDefinition> all = GetAllTerrainDefinitions();
        for (int k = 0; k < all.Count; k++)
        {
            if (all[k] != null && all[k].isWater && !all[k].outer)
            {
                return all[k];
            }
        }
        return null;
    }

    private void EnsureMapRoot()
    {
        if (mapRoot != null)
        {
            return;
        }
        GameObject go = new GameObject("Map");
        Transform parent = Game.I.WorldTransform != null ? Game.I.WorldTransform : transform;
        go.transform.SetParent(parent, false);
        mapRoot = go.transform;
        // The keys move over the map's terrains while a building is placed.
        go.AddComponent<GridInputFocusGroup>();
    }

    #endregion

    #region Definitions

    public List<TerrainDefinition> GetAllTerrainDefinitions()
    {
        if (allDefinitions == null)
        {
            allDefinitions = DefinitionsHelper.GetAllDefinitions<TerrainDefinition>();
            allDefinitions.Sort((a, b) => a.ID.CompareTo(b.ID));
        }
        return allDefinitions;
    }

    public TerrainDefinition GetTerrainDefinitionByID(int id)
    {
        List<TerrainDefinition> all = GetAllTerrainDefinitions();
        for (int k = 0; k < all.Count; k++)
        {
            if (all[k] != null && all[k].ID == id)
            {
                return all[k];
            }
        }
        return null;
    }

    /// <summary>
    /// GConfig's base terrain, else the first inner land terrain that can be built on.
    /// </summary>
    private TerrainDefinition GetBaseDefinition()
    {
        if (GConfig.I.baseTerrainDef != null)
        {
            return GConfig.I.baseTerrainDef;
        }
        List<TerrainDefinition> all = GetAllTerrainDefinitions();
        for (int k = 0; k < all.Count; k++)
        {
            TerrainDefinition def = all[k];
            if (def != null && !def.outer && !def.isWater && def.walkable && def.buildable)
            {
                return def;
            }
        }
        return all.Count > 0 ? all[0] : null;
    }

    /// <summary>
    /// Keeps the saved definition of each tile up to date (a tile's terrain can change in play).
    /// </summary>
    public void RefreshSaveDefIDs()
    {
        int[] ids = new int[innerTerrains.Count];
        for (int k = 0; k < innerTerrains.Count; k++)
        {
            ids[k] = innerTerrains[k].Definition != null ? innerTerrains[k].Definition.ID : -1;
        }
        saveData.terrainDefIDs = ids;
    }

    #endregion

    #region Queries

    /// <summary>
    /// Every tile of the village, column by column (the order the save and the buildings' terrain
    /// indices use).
    /// </summary>
    public List<MapTerrain> GetAllInnerTerrains()
    {
        return new List<MapTerrain>(innerTerrains);
    }

    public MapTerrain GetTerrain(int i, int j)
    {
        if (i < 0 || j < 0 || i >= terrainsGrid.GetLength(0) || j >= terrainsGrid.GetLength(1))
        {
            return null;
        }
        return terrainsGrid[i, j];
    }

    public MapTerrain GetTerrain(Cell cell)
    {
        if (cell == null || cell.isOuter)
        {
            return null;
        }
        return GetTerrain(cell.i, cell.j);
    }

    /// <summary>
    /// The side of the outer ring an outer placeholder cell stands for.
    /// </summary>
    public MapOuterTerrain GetOuterTerrain(Cell cell)
    {
        if (cell == null || !cell.isOuter || cell.i < 0 || cell.i >= outerTerrains.Length)
        {
            return null;
        }
        return outerTerrains[cell.i];
    }

    public ITerrainSelectable GetTerrainSelectable(Cell cell)
    {
        if (cell == null)
        {
            return null;
        }
        if (cell.isOuter)
        {
            return GetOuterTerrain(cell);
        }
        return GetTerrain(cell);
    }

    /// <summary>
    /// The tile under a position of the village, or the side of the outer ring beyond the grid.
    /// </summary>
    public ITerrainSelectable GetTerrainSelectable(Vector3 villagePos)
    {
        Grid grid = Game.I.grid;
        CellIndices indices = grid.PosToCellIndices(villagePos);
        if (grid.IsInBounds(indices))
        {
            return GetTerrain(indices.i, indices.j);
        }
        return GetOuterTerrain(grid.GetOuterCellAt(indices.i, indices.j));
    }

    public Building GetBuildingAt(int i, int j)
    {
        MapTerrain terrain = GetTerrain(i, j);
        return terrain != null ? terrain.ActualBuilding : null;
    }

    /// <summary>
    /// A walker can stand on the tile: its terrain is walkable and, with considerBuildings, no
    /// standing building that cannot be walked over is there.
    /// </summary>
    public bool TerrainIsWalkableAt(Cell cell, bool considerBuildings = true)
    {
        MapTerrain terrain = GetTerrain(cell);
        if (terrain == null || terrain.Definition == null || !terrain.Definition.walkable)
        {
            return false;
        }
        if (considerBuildings)
        {
            Building b = terrain.ActualBuilding;
            if (b != null && !b.definition.flagWalkable
                && (b.IsState(BuildingState.WIP) || b.IsState(BuildingState.Built) || b.IsState(BuildingState.Ruins)))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The terrains a trait of the tile looks at (outer sides included).
    /// </summary>
    public List<ITerrainSelectable> GetNeighboursForTraits(MapTerrain terrain, SelectionGridTypeEnum gridType)
    {
        List<ITerrainSelectable> result = new List<ITerrainSelectable>();
        if (terrain == null)
        {
            return result;
        }
        List<Cell> cells = Game.I.grid.GetNeighboursForTraits(terrain.cell, gridType);
        for (int k = 0; k < cells.Count; k++)
        {
            ITerrainSelectable t = GetTerrainSelectable(cells[k]);
            if (t != null && !result.Contains(t))
            {
                result.Add(t);
            }
        }
        return result;
    }

    public List<Cell> GetNeighbourCells(MapTerrain terrain, SelectionGridTypeEnum gridType, bool allowOuterCells, bool considerWalkability)
    {
        if (terrain == null)
        {
            return new List<Cell>();
        }
        return new List<Cell>(Game.I.grid.GetNeighbours(terrain.cell, gridType, allowOuterCells, considerWalkability));
    }

    /// <summary>
    /// The depth of a tile at the given height of the village.
    /// </summary>
    public float GetDefaultTerrainDepth(float y)
    {
        return Game.I.grid.FixPosDepthOnGrid(new Vector3(0f, y, 0f), MapTerrain.BASE_TERRAIN_DEPTH).z;
    }

    public IEnumerable<OutStructure> EnumerateOutStructures()
    {
        for (int d = 0; d < outerTerrains.Length; d++)
        {
            if (outerTerrains[d] == null)
            {
                continue;
            }
            List<OutStructure> structures = outerTerrains[d].outStructures;
            for (int k = 0; k < structures.Count; k++)
            {
                if (structures[k] != null)
                {
                    yield return structures[k];
                }
            }
        }
    }

    #endregion

    #region Reachable borders

    /// <summary>
    /// Which sides of the village can be walked to from its buildings (from the village's start
    /// when nothing is built yet): a flood over the walkable tiles, over water too with allowWater.
    /// </summary>
    public void RefreshReachableBorders(bool allowWater, bool verbose, bool considerBuildings)
    {
        for (int d = 0; d < reachableBorders.Length; d++)
        {
            reachableBorders[d] = false;
        }
        Grid grid = Game.I.grid;
        if (innerTerrains.Count == 0)
        {
            return;
        }
        Queue<Cell> queue = new Queue<Cell>();
        HashSet<Cell> seen = new HashSet<Cell>();
        if (Game.I.buildingsHandler != null)
        {
            List<Building> buildings = Game.I.buildingsHandler.currentBuildings;
            for (int k = 0; k < buildings.Count; k++)
            {
                Building b = buildings[k];
                if (b != null && b.terrain != null && b.terrain.cell != null && seen.Add(b.terrain.cell))
                {
                    queue.Enqueue(b.terrain.cell);
                }
            }
        }
        if (queue.Count == 0 && villageCenterCell != null)
        {
            seen.Add(villageCenterCell);
            queue.Enqueue(villageCenterCell);
        }
        while (queue.Count > 0)
        {
            Cell cell = queue.Dequeue();
            if (cell.j == grid.gridSizeY - 1) reachableBorders[(int)Direction.N] = true;
            if (cell.i == grid.gridSizeX - 1) reachableBorders[(int)Direction.E] = true;
            if (cell.j == 0) reachableBorders[(int)Direction.S] = true;
            if (cell.i == 0) reachableBorders[(int)Direction.W] = true;
            for (int d = 0; d < 4; d++)
            {
                Cell next = grid.GetNeighbour(cell, (Direction)d);
                if (next == null || seen.Contains(next))
                {
                    continue;
                }
                bool passable = TerrainIsWalkableAt(next, considerBuildings)
                    || (allowWater && GetTerrain(next) != null && GetTerrain(next).Watery);
                if (passable)
                {
                    seen.Add(next);
                    queue.Enqueue(next);
                }
            }
        }
        if (verbose)
        {
            Debug.Log($"[Map] Reachable borders N:{reachableBorders[0]} E:{reachableBorders[1]} S:{reachableBorders[2]} W:{reachableBorders[3]}");
        }
    }

    #endregion

    #region Roads and selections

    /// <summary>
    /// A road from the building to the nearest other building of the village, along the shortest
    /// walk between them.
    /// </summary>
    public List<RoadController.RoadEdge> BuildNewRoadTo(Vector3 worldPos, Building building)
    {
        Grid grid = Game.I.grid;
        Cell from = building != null && building.terrain != null
            ? building.terrain.cell
            : grid.PosToCell(worldPos - Game.I.WorldPos);
        if (from == null)
        {
            return new List<RoadController.RoadEdge>();
        }
        Cell to = null;
        int best = int.MaxValue;
        List<Building> buildings = Game.I.buildingsHandler.currentBuildings;
        for (int k = 0; k < buildings.Count; k++)
        {
            Building other = buildings[k];
            if (other == null || other == building || other.terrain == null || !other.CountsForReachability())
            {
                continue;
            }
            int d = grid.Norm1Distance(from, other.terrain.cell);
            if (d < best)
            {
                best = d;
                to = other.terrain.cell;
            }
        }
        if (to == null)
        {
            return new List<RoadController.RoadEdge>();
        }
        List<Cell> path = new List<Cell>(grid.FindPathTo(from, to));
        return GetRoadController().AddRoad(path);
    }

    public void DeleteRoad(List<RoadController.RoadEdge> road)
    {
        GetRoadController().RemoveRoad(road);
    }

    public RoadController GetRoadController()
    {
        if (roadController == null)
        {
            roadController = gameObject.GetOrAddComponent<RoadController>();
        }
        return roadController;
    }

    /// <summary>
    /// No building stays highlighted.
    /// </summary>
    public void ClearSelections()
    {
        if (Game.I.buildingsHandler == null)
        {
            return;
        }
        List<Building> buildings = Game.I.buildingsHandler.currentBuildings;
        for (int k = 0; k < buildings.Count; k++)
        {
            if (buildings[k] != null && buildings[k].feedback != null)
            {
                buildings[k].feedback.Exit();
            }
        }
    }

    #endregion

    #region Days

    private void OnStartNewDay()
    {
        for (int k = 0; k < innerTerrains.Count; k++)
        {
            innerTerrains[k].Regrow();
            innerTerrains[k].DecreaseTraitDurations();
        }
    }

    /// <summary>
    /// A tile's terrain changed: the save and the walks follow.
    /// </summary>
    public void OnTerrainChanged(MapTerrain terrain)
    {
        int k = innerTerrains.IndexOf(terrain);
        if (k >= 0 && saveData.terrainDefIDs != null && k < saveData.terrainDefIDs.Length && terrain.Definition != null)
        {
            saveData.terrainDefIDs[k] = terrain.Definition.ID;
        }
    }

    #endregion

    #region Clear

    public void Clear()
    {
        ClearMap();
        saveData = new SaveData();
    }

    private void ClearMap()
    {
        for (int k = 0; k < innerTerrains.Count; k++)
        {
            if (innerTerrains[k] != null)
            {
                Destroy(innerTerrains[k].gameObject);
            }
        }
        innerTerrains.Clear();
        terrainsGrid = new MapTerrain[0, 0];
        for (int d = 0; d < outerTerrains.Length; d++)
        {
            if (outerTerrains[d] != null)
            {
                Destroy(outerTerrains[d].gameObject);
            }
            outerTerrains[d] = null;
            reachableBorders[d] = false;
        }
        villageCenterCell = null;
        if (roadController != null)
        {
            roadController.Clear();
        }
    }

    #endregion
}
