/*
 * Answers whether a game expansion or content set counts as available, using one switch over
 * GameExpansion. Each case reads its own source. BASE is always on, NOBLES follows a config flag,
 * and Experimental, SECRET and Prison follow flags on VersionChecker. FAITH, WARFARE and MERCHANTS
 * read static fields of this class.
 */
using UnityEngine;

public static class ExpansionChecker
{
    static bool hasFaith;
    static bool hasWarfare;
    static bool hasMerchants;

    public static bool HasExpansion(GameExpansion expansion)
    {
        bool result = false;
        // NONE, Desert and China return false, and so does any value the switch does not list,
        // because result starts at false.
        switch (expansion)
        {
            case GameExpansion.BASE:
                result = true;
                break;
            case GameExpansion.NOBLES:
                result = GConfig.I.enableNobles;
                break;
            case GameExpansion.FAITH:
                result = hasFaith;
                break;
            case GameExpansion.WARFARE:
                result = hasWarfare;
                break;
            case GameExpansion.MERCHANTS:
                result = hasMerchants;
                break;
            case GameExpansion.Experimental:
            result = VersionChecker.EXPERIMENTAL;
                break;
            case GameExpansion.NONE:
                result = false;
                break;
            case GameExpansion.SECRET:
                result = VersionChecker.SECRET_VERSION;
                break;
            case GameExpansion.Prison:
                result = VersionChecker.TEST_NEW_CONTENT;
                break;
            case GameExpansion.Desert:
            case GameExpansion.China:
                result = false;
                break;
        }
        return result;
    }
}
