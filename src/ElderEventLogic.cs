/*
 * Event logic whose selectors, effects and animations all target elders.
 */
using UnityEngine;

public class ElderEventLogic : EventLogic<Elder, ElderEventSelector, ElderEventEffect, ElderEventAnimation>
{
}
