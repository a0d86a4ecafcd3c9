/*
 * Shows either the current story's play time or the clock time. Update runs every frame but
 * rewrites the text and tooltip key only when the minute differs from the one in lastTime, which
 * holds the last span written.
 */
using System;
using UnityEngine;

public class TimeUI : GameUIElement
{
    public Format format;
    public TextUI textUI;
    private OhTooltip _onHoverTooltipKey;

    private TimeSpan lastTime;

    private void Start()
    {
        _onHoverTooltipKey = GetComponent<OhTooltip>();
    }

    public void Update()
    {
        switch (format)
        {
            case Format.PlayTime:
                var span = Game.I.playTimeHandler.CurrentStoryTotalPlayTimeSpan;
                if (span.Minutes != lastTime.Minutes)
                {
                    lastTime = span;
                    // Total hours are not capped at 24: 26 hours and 5 minutes show as 26h:05m.
                    textUI.Text = $"{(int)span.TotalHours:D1}h:{span.Minutes:D2}m";
                    if (_onHoverTooltipKey != null)
                    {
                        _onHoverTooltipKey.key = "time_playtime";
                    }
                }
                break;

            case Format.RealTime:
                // DateTime ticks count from midnight, so the span's Hours and Minutes give the
                // local time of day, such as 09:07.
                TimeSpan now = TimeSpan.FromTicks(DateTime.Now.Ticks);
                if (now.Minutes != lastTime.Minutes)
                {
                    lastTime = now;
                    textUI.Text = $"{now.Hours:D2}:{now.Minutes:D2}";
                    if (_onHoverTooltipKey != null)
                    {
                        _onHoverTooltipKey.key = "time_realtime";
                    }
                }
                break;
        }
    }

    public enum Format
    {
        PlayTime,
        RealTime
    }
}
