/*
 * Selects one terrain tile as an event target among the inner map terrains that border a neighbour
 * cell passing a second set of filters. Select filters every inner terrain, keeps those whose
 * neighbourhood passes CheckAdjacentFilter, lets an attached TerrainEventLogic prune the list by
 * effects, and then reduces it to one target. The reduction is either a chained selection over
 * cells or a plain count-limited pick. AdjCells is cleared on each ChooseByCondition call and
 * refilled with the neighbour cell that qualified each accepted terrain.
 */
using System.Collections.Generic;
using UnityEngine;

#region TerrainSelector
public class AdjacentToTerrainTerrainEventSelector : TerrainEventSelector
    {
        [Header("Focus")]
        public TerrainSelectionFilters adjacentTerrainFilters = new TerrainSelectionFilters();
        /// <summary>
        /// When true, Select reduces the list through SelectChained over cells; when false it takes
        /// one target with SelectNumber.
        /// </summary>
        public bool useAdjacencyFilterOnlyForFirstTerrain = true;

        public bool allowOuterCells = true;

        public override List<MapTerrain> GetPossibleTargets()
        {
            List<MapTerrain> availableTargets = Game.I.mapController.GetAllInnerTerrains();
            availableTargets = terrainSelectionFilters.ApplyFilters(availableTargets);
            return availableTargets;
        }

        public override List<MapTerrain> Select(bool checkOnly)
        {
            List<MapTerrain> availableTargets = GetPossibleTargets();
            List<MapTerrain> actualTargets = ChooseByCondition(availableTargets);
            if (GetComponent<TerrainEventLogic>() != null) actualTargets = GetComponent<TerrainEventLogic>().FilterTargetsOnEffects(actualTargets);

            if (useAdjacencyFilterOnlyForFirstTerrain)
            {
                // Returning early means SelectChained is never called with an empty start set.
                if (actualTargets.Count == 0)
                    return actualTargets;

                actualTargets = EventSelectorHelper.SelectChained(1, actualTargets, chainingOptions: this, on: t => t.cell, selected: EventSelectorHelper.CellToTerrain);
            }
            else
            {
                actualTargets = EventSelectorHelper.SelectNumber(actualTargets, this, 1);
            }

            return actualTargets;
        }

        /// <summary>
        /// AdjCells is public so other code can read it; it gets at most one cell per accepted
        /// terrain.
        /// </summary>
        public List<Cell> AdjCells = new List<Cell>();
        private List<Cell> tmpNeighs = new List<Cell>(5);
        private List<MapTerrain> ChooseByCondition(List<MapTerrain> availableTargets)
        {
            AdjCells.Clear();
            return availableTargets.LWhere(CheckAdjacentFilter);
        }

        public bool requireSameType;
        public TerrainTrait requireNoTrait;
        private bool CheckAdjacentFilter(MapTerrain t)
        {
            bool res = false;
            // tmpNeighs is a reused buffer that is passed to GetNeighbours, so no new list is
            // allocated for each terrain.
            List<Cell> neigh = Game.I.grid.GetNeighbours(tmpNeighs, t.cell, 1, 0, allowOuterCells, false);
            foreach (var ngCell in neigh)
            {
                var ngTerr = Game.I.mapController.GetTerrainSelectable(ngCell);
                if (adjacentTerrainFilters.MatchesFilters(ngTerr))
                {
                    if (!requireSameType || ngTerr.Definition.ID == t.Definition.ID)
                    {
                        // The trait test is on the candidate t, not on the neighbour, so a t
                        // carrying requireNoTrait fails for every neighbour and is rejected.
                        if (requireNoTrait == null || !t.HasTrait(requireNoTrait))
                        {
                            AdjCells.Add(ngCell);
                            res = true;
                            // The loop stops at the first qualifying neighbour, so only that one
                            // cell is recorded.
                            break;
                        }
                    }
                }
            }

            return res;
        }
    }
    #endregion
