/*
 * Picks buildings as event targets in several ways: around a random focus building or terrain
 * within a radius, closest to buildings or terrains matching filters, scanning inward from a map
 * edge, from a grid selection, or at random. Each selector derives from BuildingEventSelector and
 * overrides Select. The closest and random selectors build priority lists with
 * FilterWithAttraction and hand them, with the pool, to EventSelectorHelper.SelectNumber, which
 * makes the final count-limited pick. The radius selectors build their pool from cells around one
 * random focus and then apply the shared buildingSelectionFilters. None of the Select methods here
 * reads checkOnly.
 */
using System.Collections.Generic;
using System.Linq;

#region BuildingSelector
    public class AroundBuildingBuildingEventSelector : BuildingEventSelector
    {
        [UnityEngine.Header("Focus")]
        public BuildingSelectionFilters focusBuildingSelectionFilters = new BuildingSelectionFilters();
        [UnityEngine.Header("Focus")]
        public int localRadius = 1;

        
        /// <summary>
        /// The focus pool is every building narrowed by focusBuildingSelectionFilters; the general
        /// buildingSelectionFilters are applied later, to the buildings around the chosen focus.
        /// </summary>
        private List<Building> GetFocusBuildings()
        {
            List<Building> availableTargets = Game.I.buildingsHandler.AllBuildings();
            availableTargets = focusBuildingSelectionFilters.ApplyFilters(availableTargets);
            return availableTargets;
        }

        public override List<Building> Select(bool checkOnly)
        {
            List<Building> actualTargets = new List<Building>();
            List<Building> focusBuildings = GetFocusBuildings();
            // With no focus building there is nothing to centre on, so an empty list is returned
            // before any random draw.
            if (focusBuildings.Count == 0)
                return actualTargets;

            // One focus is drawn at random on each call, so two calls can return buildings around
            // different centres, and a check call draws one as well.
            Building selected = RandomUtilities.ChooseOne(focusBuildings);
            // These are the cells within localRadius of the focus building's own terrain cell, as
            // SelectAroundCell counts them.
            List<Cell> possibleTargets = EventSelectorHelper.SelectAroundCell(selected.Terrain.cell, localRadius);
            if (possibleTargets.Count == 0)
                return actualTargets;

            // Cells are turned into buildings first; only then do the general filters and the
            // count limit apply to that local set.
            actualTargets = EventSelectorHelper.CellsToBuildings(possibleTargets);
            actualTargets = buildingSelectionFilters.ApplyFilters(actualTargets);
            actualTargets = EventSelectorHelper.SelectNumber(actualTargets, this);

            return actualTargets;
        }
    }
#endregion

#region BuildingsAroundTerrainSelector
    public class AroundTerrainBuildingEventSelector : BuildingEventSelector
    {
        [UnityEngine.Header("Focus")]
        public TerrainSelectionFilters focusTerrainSelectionFilters = new TerrainSelectionFilters();
        [UnityEngine.Header("Focus")]
        public int localRadius = 1;


        /// <summary>
        /// The focus pool is every inner terrain narrowed by focusTerrainSelectionFilters;
        /// buildingSelectionFilters apply later to the buildings around it.
        /// </summary>
        private List<MapTerrain> GetFocusTargets()
        {
            List<MapTerrain> availableTargets = Game.I.mapController.GetAllInnerTerrains();
            availableTargets = focusTerrainSelectionFilters.ApplyFilters(availableTargets);
            return availableTargets;
        }

        public override List<Building> Select(bool checkOnly)
        {
            List<Building> actualTargets = new List<Building>();
            List<MapTerrain> focusTerrains = GetFocusTargets();
            if (focusTerrains.Count == 0)
                return actualTargets;

            MapTerrain selected = RandomUtilities.ChooseOne(focusTerrains);
            // TerrainToCell converts the random focus terrain so that the same cell-radius search
            // as the building version can run.
            List<Cell> possibleTargets = EventSelectorHelper.SelectAroundCell(EventSelectorHelper.TerrainToCell(selected), localRadius);
            if (possibleTargets.Count == 0)
                return actualTargets;

            actualTargets = EventSelectorHelper.CellsToBuildings(possibleTargets);
            actualTargets = buildingSelectionFilters.ApplyFilters(actualTargets);
            actualTargets = EventSelectorHelper.SelectNumber(actualTargets, this);

            return actualTargets;
        }
    }
#endregion

#region ClosestToBuildingBuildingSelector
    public class ClosestToBuildingBuildingEventSelector : BuildingEventSelector
    {
        [UnityEngine.Header("Focus")]
        public BuildingSelectionFilters closestBuildingFilters = new BuildingSelectionFilters();

        /// <summary>
        /// Supplies every building as the starting pool for this selector.
        /// </summary>
        protected override List<Building> GetInitialConditionTargets()
        {
            return Game.I.buildingsHandler.AllBuildings();
        }

        /// <summary>
        /// For each candidate, GetMinimumDistanceFromBuilding gives its distance to buildings
        /// matching closestBuildingFilters. MinByAll selects by the smallest of these distances,
        /// and ToList puts the result into a new list.
        /// </summary>
        public List<Building> ChooseByCondition(List<Building> availableBuildings)
        {
            return availableBuildings.MinByAll(b => EventSelectorHelper.GetMinimumDistanceFromBuilding(b, closestBuildingFilters)).ToList();
        }

        public override List<Building> Select(bool checkOnly)
        {
            List<Building> availableTargets = GetPossibleTargets();
            
            // prior is filled in place, while prior2 and prior3 come back as out lists; all three
            // are built from the full pool before ChooseByCondition narrows it.
            List<Building> prior = new List<Building>();
            List<Building> prior3, prior2;
            FilterWithAttraction(availableTargets, prior, out prior3, out prior2);

            // The closest subset is the main pool, and the priority lists go to SelectNumber in
            // the order prior, prior2, prior3.
            return EventSelectorHelper.SelectNumber(ChooseByCondition(availableTargets), this, prior, prior2, prior3);
        }
    }
#endregion

#region ClosestToTerrainSelection
    public class ClosestToTerrainBuildingEventSelector : BuildingEventSelector
    {
        [UnityEngine.Header("Focus")]
        public int MaxDistance = 0;

        public TerrainSelectionFilters closestTerrainFilters = new TerrainSelectionFilters();

        protected override List<Building> GetInitialConditionTargets()
        {
            return Game.I.buildingsHandler.AllBuildings();
        }

        public List<Building> ChooseByCondition(List<Building> availableBuildings)
        {
            List<Building> selected = new List<Building>();

            selected = availableBuildings.MinByAll(b => EventSelectorHelper.GetMinimumDistanceFromTerrains(b, closestTerrainFilters)).ToList();
            // The cap runs after the closest are picked, so it only removes from that set and
            // never widens it to farther buildings. For example, with MaxDistance 3 a picked
            // building at distance 4 is removed.
            if (MaxDistance > 0)
                selected.RemoveWhere(b => EventSelectorHelper.GetMinimumDistanceFromTerrains(b, closestTerrainFilters) > MaxDistance);
            return selected;
        }

        public override List<Building> Select(bool checkOnly)
        {
            List<Building> availableTargets = GetPossibleTargets();
            List<Building> prior = new List<Building>();
            List<Building> prior3, prior2;
            FilterWithAttraction(availableTargets, prior, out prior3, out prior2);

            return EventSelectorHelper.SelectNumber(ChooseByCondition(availableTargets), this, prior, prior2, prior3);
        }
    }
#endregion

#region EdgeDirectionalBuildingSelection
    public class EdgeDirectionalBuildingEventSelector : BuildingEventSelector
    {
        /// <summary>
        /// fromDirection is the edge to scan in from; NONE matches no case below, so Select then
        /// returns an empty list.
        /// </summary>
        [UnityEngine.Header("Focus")]
        public Direction fromDirection = Direction.NONE;
        /// <summary>
        /// selectFirstN caps each row or column in group mode, and caps the whole result otherwise.
        /// </summary>
        public int selectFirstN = 1;
        /// <summary>
        /// Each random flag overwrites fromDirection itself, so the rolled direction stays on the
        /// component after Select returns.
        /// </summary>
        public bool rndLateral;
        public bool rndVertical;

        [UnityEngine.Header("Selection")]
        public bool selectForEachGroup;

        /// <summary>
        /// Half of Grid.GRID_SIZE_X bounds how deep a scan goes from its edge; for example,
        /// GRID_SIZE_X 20 gives 10.
        /// </summary>
        private static int stopAfterNRows => Grid.GRID_SIZE_X / 2;
        
        public override List<Building> Select(bool checkOnly)
        {
            List<Building> availableTargets = GetPossibleTargets();
            List<Building> actualBuildings = new List<Building>();

            Grid grid = Game.I.grid;
            MapController mc = Game.I.mapController;


            if (rndLateral)
                fromDirection = CRandom.I.RollControlled(0.5f) ? Direction.E : Direction.W;

            // This roll is checked after the lateral one, so when both flags are set the vertical
            // result decides.
            if (rndVertical)
                fromDirection = CRandom.I.RollControlled(0.5f) ? Direction.N : Direction.S;


            Cat.Debug.Log($"[SELECT] - TOT Available Buildings: {availableTargets.Count}");

            switch (fromDirection)
            {
                case Direction.W:
                    if (selectForEachGroup)
                    {
                        // For W, inc is 1 and start is 0, so each row j is walked east from column
                        // 0 until selectFirstN matches are found or stopAfterNRows columns are
                        // checked.
                        for (int j = 0; j < grid.gridSizeY; j++)
                        {
                            int selCounter = selectFirstN;
                            for (int i = 0; i < stopAfterNRows && selCounter > 0; i++)
                            {
                                int inc = fromDirection == Direction.W ? 1 : -1;
                                int start = fromDirection == Direction.W ? 0 : grid.gridSizeX - 1;

                                int n = i * inc + start;

                                var b = mc.GetBuildingAt(n, j);
                                // Only cells holding a building that is already in the filtered
                                // pool count; Contains searches availableTargets once per cell.
                                if (b != null && availableTargets.Contains(b))
                                {
                                    actualBuildings.Add(b);
                                    selCounter--;
                                }
                            }
                        }
                    }
                    else
                    {
                        int dirInt = fromDirection == Direction.W ? 1 : -1;
                        // dirInt 1 sorts by ascending column so the westernmost buildings come
                        // first; the sort reorders availableTargets in place.
                        availableTargets.Sort((x, y) => { return dirInt * (x.Terrain.cell.i - y.Terrain.cell.i); });
                        // Math.Min keeps GetRange in bounds when there are fewer candidates than
                        // selectFirstN; for example, selectFirstN 5 with 3 candidates takes 3.
                        actualBuildings = availableTargets.GetRange(0, System.Math.Min(selectFirstN, availableTargets.Count)).ToList();

                        // The first N are then trimmed to those within stopAfterNRows of the west
                        // edge, so the result can be shorter than selectFirstN.
                        if (fromDirection == Direction.W)
                            actualBuildings = actualBuildings.LWhere(x => x.Terrain.cell.i < stopAfterNRows);
                        else
                            actualBuildings = actualBuildings.LWhere(x => x.Terrain.cell.i > grid.gridSizeX - stopAfterNRows);
                    }
                    break;


                case Direction.E:
                    if (selectForEachGroup)
                    {
                        for (int j = 0; j < grid.gridSizeY; j++)
                        {
                            int selCounter = selectFirstN;
                            for (int i = 0; i < stopAfterNRows && selCounter > 0; i++)
                            {
                                // In this case inc is -1 and start is gridSizeX - 1, so each row
                                // is walked inward from the east column.
                                int inc = fromDirection == Direction.W ? 1 : -1;
                                int start = fromDirection == Direction.W ? 0 : grid.gridSizeX - 1;

                                int n = i * inc + start;

                                var b = mc.GetBuildingAt(n, j);
                                if (b != null && availableTargets.Contains(b))
                                {
                                    actualBuildings.Add(b);
                                    selCounter--;
                                }
                            }
                        }
                    }
                    else
                    {
                        int dirInt = fromDirection == Direction.W ? 1 : -1;
                        // dirInt -1 sorts by descending column so the easternmost buildings come
                        // first.
                        availableTargets.Sort((x, y) => { return dirInt * (x.Terrain.cell.i - y.Terrain.cell.i); });
                        actualBuildings = availableTargets.GetRange(0, System.Math.Min(selectFirstN, availableTargets.Count)).ToList();

                        if (fromDirection == Direction.W)
                            actualBuildings = actualBuildings.LWhere(x => x.Terrain.cell.i < stopAfterNRows);
                        else
                            actualBuildings = actualBuildings.LWhere(x => x.Terrain.cell.i > grid.gridSizeX - stopAfterNRows);
                    }
                    break;

                
                case Direction.S:
                    if (selectForEachGroup)
                    {
                        for (int i = 0; i < grid.gridSizeX; i++)
                        {
                            int selCounter = selectFirstN;
                            for (int j = 0; j < stopAfterNRows && selCounter > 0; j++)
                            {
                                // For S, inc is 1 and start is 0, so each column i is walked
                                // upward from row 0.
                                int inc = fromDirection == Direction.S ? 1 : -1;
                                int start = fromDirection == Direction.S ? 0 : grid.gridSizeX - 1;

                                int n = j * inc + start;

                                var b = mc.GetBuildingAt(i, n);
                                if (b != null && availableTargets.Contains(b))
                                {
                                    actualBuildings.Add(b);
                                    selCounter--;
                                }
                            }
                        }
                    }
                    else
                    {
                        int dirInt = fromDirection == Direction.S ? 1 : -1;
                        // dirInt 1 sorts by ascending row so the lowest j come first; those are
                        // then trimmed to rows below stopAfterNRows.
                        availableTargets.Sort((x, y) => { return dirInt * (x.Terrain.cell.j - y.Terrain.cell.j); });
                        actualBuildings = availableTargets.GetRange(0, System.Math.Min(selectFirstN, availableTargets.Count)).ToList();

                        if (fromDirection == Direction.S)
                            actualBuildings = actualBuildings.LWhere(x => x.Terrain.cell.j < stopAfterNRows);
                        else
                            actualBuildings = actualBuildings.LWhere(x => x.Terrain.cell.j > grid.gridSizeY - stopAfterNRows);
                    }
                    break;

                
                case Direction.N:
                    if (selectForEachGroup)
                    {
                        // From the north the scan starts at row gridSizeY - 1 and steps down.
                        for (int i = 0; i < grid.gridSizeX; i++)
                        {
                            int selCounter = selectFirstN;
                            for (int j = 0; j < stopAfterNRows && selCounter > 0; j++)
                            {
                                int inc = fromDirection == Direction.S ? 1 : -1;
                                int start = fromDirection == Direction.S ? 0 : grid.gridSizeY - 1;

                                int n = j * inc + start;

                                var b = mc.GetBuildingAt(i, n);
                                if (b != null && availableTargets.Contains(b))
                                {
                                    actualBuildings.Add(b);
                                    selCounter--;
                                }
                            }
                        }
                    }
                    else
                    {
                        int dirInt = fromDirection == Direction.S ? 1 : -1;
                        // dirInt -1 sorts by descending row, and the buildings kept must have j
                        // above gridSizeY - stopAfterNRows.
                        availableTargets.Sort((x, y) => { return dirInt * (x.Terrain.cell.j - y.Terrain.cell.j); });
                        actualBuildings = availableTargets.GetRange(0, System.Math.Min(selectFirstN, availableTargets.Count)).ToList();

                        if (fromDirection == Direction.S)
                            actualBuildings = actualBuildings.LWhere(x => x.Terrain.cell.j < stopAfterNRows);
                        else
                            actualBuildings = actualBuildings.LWhere(x => x.Terrain.cell.j > grid.gridSizeY - stopAfterNRows);
                    }
                    break;
            }

            Cat.Debug.Log($"[THREAT] [SELECT] - Selected Buildings: {actualBuildings.Count} / {availableTargets.Count}");

            // No SelectNumber call or attraction priority applies here; the scan result is
            // returned directly.
            return actualBuildings;
        }
    }
#endregion

#region SelectFromGridBuildingSelector
    public class GridBuildingEventSelector : BuildingEventSelector
    {
        public GridSelectionFilters gridSelectionFilters = new GridSelectionFilters();

        protected override List<Building> GetInitialConditionTargets()
        {
            // The starting pool is the buildings standing on the cells picked by
            // gridSelectionFilters.
            return EventSelectorHelper.CellsToBuildings(gridSelectionFilters.GetSelection());
        }

        public override List<Building> Select(bool checkOnly)
        {
            // SelectNumber gets no priority lists here, so only its count limit shapes the result.
            return EventSelectorHelper.SelectNumber(GetPossibleTargets(), this);
        }
    }
#endregion

#region RandomSelectionBuildingSelecor
    public class RandomBuildingEventSelector : BuildingEventSelector
    {
        protected override List<Building> GetInitialConditionTargets()
        {
            return Game.I.buildingsHandler.AllBuildings();
        }

        public override List<Building> Select(bool checkOnly)
        {
            List<Building> availableTargets = GetPossibleTargets();

            List<Building> prior = new List<Building>();
            List<Building> prior3, prior2;
            // Priority lists are built from the full pool before any pick, and their sizes are
            // logged below.
            FilterWithAttraction(availableTargets, prior, out prior3, out prior2);

            // checkTot is taken before selection, so the final log compares the picked count with
            // the pool size.
            int checkTot = availableTargets.Count;

            Cat.Debug.Log($"[SELECT] - TOT Available Buildings: {checkTot}");
            Cat.Debug.Log($"[SELECT] - priority1 Buildings: {prior.Count}");
            Cat.Debug.Log($"[SELECT] - priority2 Buildings: {prior2.Count}");
            Cat.Debug.Log($"[SELECT] - priority3 Buildings: {prior3.Count}");

            List<Building> actualTargets = EventSelectorHelper.SelectNumber(availableTargets, this, prior, prior2, prior3);
            
            Cat.Debug.Log($"[THREAT] [SELECT] - Selected Buildings: {actualTargets.Count} / {checkTot}");

            // When defineResPostSelection is set, the first picked building fixes the producing
            // resource. onlyProducingTrait[0] is the required trait, and overridenProducingDef is
            // set to the first output resource type of actualTargets[0] that has it. The Count
            // check guards the [0] index, and with no selection the override is left as it was.
            if (buildingSelectionFilters.defineResPostSelection && actualTargets.Count > 0)
            {
                var reqT = buildingSelectionFilters.onlyProducingTrait[0];
                buildingSelectionFilters.overridenProducingDef.Set(actualTargets[0].outputResources.First(x => x.type.HasTrait(reqT)).type);
            }

            return actualTargets;
        }
    }
#endregion
