/*
 * On enable, fills three labels with the attack values for threat levels one to three, then runs
 * the base enable logic.
 */
using System;
using UnityEngine;

public class IncreasingThreatInstructionMessage : TurnInstructionMessage
{
    public TextUI increase1;
    public TextUI increase2;
    public TextUI increase3;
    public TextUI increase4;
    public TextUI increase5;
    public TextUI increase6;

    protected override void OnEnable()
    {
        // A failed lookup is logged as a warning rather than thrown, so base.OnEnable below still
        // runs.
        try
        {
            // Each label reads "+N", where N is ThreatToAttackValue for that level.
            increase1.Text = string.Format("+{0}", Game.I.scalesHandler.ThreatToAttackValue(1));
            increase2.Text = string.Format("+{0}", Game.I.scalesHandler.ThreatToAttackValue(2));
            increase3.Text = string.Format("+{0}", Game.I.scalesHandler.ThreatToAttackValue(3));
        }
        catch (Exception e)
        {
            Debug.LogWarning(string.Format("Caught: {0}", e));
        }

        base.OnEnable();
    }
}
