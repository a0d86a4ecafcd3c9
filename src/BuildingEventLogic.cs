/*
 * Event logic whose selectors, effects and animations all target buildings.
 */
using UnityEngine;

public class BuildingEventLogic : EventLogic<Building, BuildingEventSelector, BuildingEventEffect, BuildingEventAnimation>
{
}
