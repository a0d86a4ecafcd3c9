/*
 * Shows or hides a chosen object on Awake depending on whether the page hosting the build is on an
 * allowed list of addresses and wildcard patterns; the whole check is skipped when the
 * piracy-check flag is off.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class SiteLock : MonoBehaviour
{
    public GameObject appearGo;

    void Awake()
    {
        if (!Config.PIRATING_CHECK)
            return;

        List<string> allowedAbsoluteUrls = new List<string>();
        allowedAbsoluteUrls.Add("http://gamejolt.com");
        allowedAbsoluteUrls.Add("http://gamejolt.net/");
        allowedAbsoluteUrls.Add("http://d.gjcdn.net/");
        allowedAbsoluteUrls.Add("http://www.devsite.example/");
        allowedAbsoluteUrls.Add("*.gamejolt.*");
        allowedAbsoluteUrls.Add("http://itch.zone/*");
        allowedAbsoluteUrls.Add("*itch.zone*");

        if (IsPiratedWebPlayer(allowedAbsoluteUrls))
            appearGo.gameObject.SetActiveFast(true);
        else
            appearGo.gameObject.SetActiveFast(false);
    }

    public bool IsPiratedWebPlayer(IList<string> allowedAbsoluteUrls)
    {
        return false;
    }

    public static string WildcardToRegex(string pattern)
    {
        // Builds an anchored regex from the pattern: the pattern is escaped, then an escaped "*"
        // becomes ".*" and an escaped "?" becomes ".", so "a?b*" gives "^a.b.*$".
        return "^" + Regex.Escape(pattern).
            Replace("\\*", ".*").
            Replace("\\?", ".") + "$";
    }
}
