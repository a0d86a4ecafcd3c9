/*
 * Holds the sky's clouds, its typed sky objects and a god object, and shows at most one sky object
 * or the god at a time. Initialise must run first. It initialises every cloud Move, places each
 * sky object at the moving pivot, indexes it by type and hides everything.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkyScreen : MonoSingleton<SkyScreen>
{
    public Move[] cloudMoves;
    public Transform cloudsContainerTr;
    
    public Transform skyObjectsPrivotTr;
    public Transform skyMovingPivotTr;

    public BackSky backSky;

    public GameObject godGo;

    public void Initialise()
    {
        // Cloud
        cloudsContainerTr.gameObject.SetActive(true);

        // Collected while the container is briefly active, because GetComponentsInChildren skips
        // inactive objects by default. The container is deactivated again right after.
        cloudMoves = cloudsContainerTr.gameObject.GetComponentsInChildren<Move>();

        for (int i = 0; i < cloudMoves.Length; i++)
        {
            cloudMoves[i].Initialise();
        }
        cloudsContainerTr.gameObject.SetActive(false);

        // Sky Objects (sun and moon)
        var skyObjComps = skyObjectsPrivotTr.GetComponentsInChildren<SkyObject>(true);

        foreach (var skyObj in skyObjComps)
        {
            // NONE objects are left out of the index, and when two objects share a type, the later
            // one wins.
            if (skyObj.objectType == SkyObjectType.NONE)
                continue;
            
            skyObj.transform.position = skyMovingPivotTr.transform.position;
            skyObjectsDict[skyObj.objectType] = skyObj;

            var move = skyObj.GetComponent<Move>();
            if (move)
            {
                move.Initialise();
                move.ReinitialisePosition();
            }
        }

        HideAll();
    }

    /// <summary>
    /// Hides everything, clouds included, then activates the requested object and restarts its Move
    /// from its reset position. An unknown type only logs a warning.
    /// </summary>
    public void ShowSkyObject(SkyObjectType objectType)
    {
        HideAll();

        if (!skyObjectsDict.ContainsKey(objectType))
        {
            Debug.LogWarning("NO SKY OBJECT OF KEY " + objectType + " WAS FOUND!");
            return;
        }
            
        var go = skyObjectsDict[objectType].gameObject;
        go.SetActive(true);

        var move = go.GetComponent<Move>();

        if (move)
        {
            move.ResetPosition();
            move.Show();
        }
    }

    public void ShowClouds(bool choice)
    {
        if (choice)
        {
            StartClouds();
        }
        else
        {
            HideClouds();
        }
    }

    public void ShowGod()
    {
        HideAll();

        godGo.SetActive(true);

        HideClouds();
    }

    /// <summary>
    /// Each cloud Move is reset and shown again every time the clouds start.
    /// </summary>
    public void StartClouds()
    {
        cloudsContainerTr.SetActive(true);

        for (int i = 0; i < cloudMoves.Length; i++)
        {
            var move = cloudMoves[i];
            move.ResetPosition();
            move.Show();
        }
    }

    public void HideClouds()
    {
        cloudsContainerTr.SetActive(false);
    }

    public void HideAll()
    {
        foreach (var obj in skyObjectsDict.Values)
        {
            obj.gameObject.SetActive(false);
        }

        // The null check lets HideAll run with no god object assigned.
        if (godGo)
            godGo.SetActive(false);
        
        HideClouds();
    }

    private Dictionary<SkyObjectType, SkyObject> skyObjectsDict = new Dictionary<SkyObjectType, SkyObject>();
}
