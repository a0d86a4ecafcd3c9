/*
 * Static helpers that lay out positions on rings around a point and test whether a world position
 * can be picked. GetPosOnCircle places one index on a ring, GetAllCirclePositions samples a whole
 * ring, and IsPickableCircle checks every sample with IsPickableWorldPos. The two search methods
 * start from a wanted position and take random steps until they reach a pickable point or circle.
 * They fall back to the wanted position if Code.SafeDoWhile throws. All random values come from
 * CRandom.I cosmetic calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class MovementHelper
{
    public static Vector3 GetPosOnCircle(int iAngle, float radius, float zeroAngle, float angleDelta)
    {
        // n counts how many full turns the index has passed, since angle minus zeroAngle is iAngle
        // * angleDelta. Example: iAngle 13 and delta 30 give 390 degrees, so n is 1.
        float angle = zeroAngle + iAngle * angleDelta;
        int n = Mathf.FloorToInt((angle - zeroAngle)/360);

        // Tight the pips at a certain point 
        angleDelta*=1f-n*0.2f;
        // The angle is recomputed with the tightened step. In the example the delta becomes 30 *
        // 0.8 = 24, so the angle is zeroAngle + 312, and the radius grows by 0.15625 for that
        // ring.
        angle = zeroAngle + iAngle * angleDelta;
        radius += 0.15625f * n;
        // Add a bit of randoness
        if (n > 0)
        {
            // Rings past the first get a random whole-degree rotation, so their pips do not line
            // up with the first ring.
            angle += CRandom.I.IntCosmetic(360);
        }
        // Adds a radius jitter of a few steps of PIXEL_SIZE. This applies on every ring, so
        // repeated calls for the same index return slightly different points.
        radius += CRandom.I.IntCosmetic(-2, 2) * ViewGrid.PIXEL_SIZE;

        // Convert to radians and create the vectors
        angle = angle / 180 * Mathf.PI;
        // The result is an offset from the origin with z at 0, so callers add their own centre.
        return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
    }

    public static List<Vector3> GetAllCirclePositions(Vector3 center, float radius, float zeroAngle, float angleDelta)
    {
        List<Vector3> result = new List<Vector3>();
        // A delta of 30 gives 12 samples. Since i * angleDelta stays under 360 here, every sample
        // lies on the first ring, but each one still gets the random radius jitter.
        int nbPos = Mathf.FloorToInt(360f/angleDelta);
        for (int i = 0; i < nbPos; i++)
        {
            result.Add(center + GetPosOnCircle(i, radius, zeroAngle, angleDelta));
        }
        return result;
    }

    /// <summary>
    /// This is the ring radius in world units: a configured pip count times the pixel size.
    /// </summary>
    public static float PipsAroundRadius => ViewGrid.PIXEL_SIZE * GConfig.I.PipsAroundRadius;
    public static bool IsPickableWorldPos(Vector3 worldPos, bool checkCreatures = true, bool checkTerrain = true)
    {
        // Grid checks below use village coordinates, while the creature distance test uses the raw
        // world position.
        Vector3 pos = MovementBehaviour.ToVillagePos(worldPos);
        if (checkCreatures)
        {
            float mindist = ViewGrid.PixelToWorld(16);
            // The distance is squared so it can be compared against sqrMagnitude without a square
            // root.
            mindist *= mindist;
            foreach (Creature creature in Game.I.creaturesHandler.GetAllCreatures())
            {
                if (creature == null)
                {
                    continue;
                }

                // Only creatures that cannot walk block a position; walking creatures are skipped.
                if (creature.CanWalk)
                {
                    continue;
                }
                // Assigning to a Vector2 drops z, so only the x and y distance count.
                Vector2 posc = worldPos - creature.transform.position;
                if (posc.sqrMagnitude < mindist)
                {
                    return false;
                }
            }
        }

        if (checkTerrain)
        {
            // A position must be both walkable and visible on the walkable grid.
            if (!Game.I.walkableGrid.CanWalkAtPos(pos) || !Game.I.walkableGrid.CanSeePos(pos))
            {
                return false;
            }
        }
        return true;
    }
    
    
    public static bool IsPickableCircle(Vector3 center)
    {
        // Twelve points at 30 degree steps must all pass. Because of the jitter, two calls for the
        // same centre can disagree.
        return GetAllCirclePositions(center, PipsAroundRadius, 0, 30f).TrueForAll(worldPos => IsPickableWorldPos(worldPos));
    }

    public static Vector3 GetPickablePositionAround(Vector3 wantedWorldPos)
    {
        Vector3 currentPos = wantedWorldPos;
        if (IsPickableWorldPos(wantedWorldPos))
        {
            return currentPos;
        }

        bool foundPos = false;
        float rndFactor = GConfig.I.pickablePositionRandomFactor;
        try
        {
            // Steps accumulate, so the search drifts away from the wanted position rather than
            // sampling around it. At most 100 iterations are requested.
            Code.SafeDoWhile(
                () =>
                { //Random a new movement until is walkable and can see it
                    float rndX = (CRandom.I.FloatCosmetic() - 0.5f) * 2;
                    // The x step is scaled twice as wide as the y step.
                    float rndY = (CRandom.I.FloatCosmetic() - 0.5f) * 1;

                    currentPos += new Vector3(rndX, rndY) * rndFactor;
                    if (Mathf.Abs(currentPos.x) > Grid.GRID_WIDTH / 2f) // Out of the grid
                    {
                        // A coordinate past the half-extent of the grid snaps back to 0 on that
                        // axis only.
                        currentPos.x = 0;
                    }

                    if (Mathf.Abs(currentPos.y) > Grid.GRID_HEIGHT / 2f) // Out of the grid
                    {
                        currentPos.y = 0;
                    }

                    if (IsPickableWorldPos(currentPos))
                    {
                        foundPos = true;
                    }
                },
               () => !foundPos,
               100);
        }
        catch (Exception)
        {
            Cat.Debug.LogError("No pickable position could be found! Just use the wantedWorldPos anyway for now even if not pickable.");
            return wantedWorldPos;
        }
        
        return currentPos;
    }


    /// <summary>
    /// Same random-step search as GetPickablePositionAround, but each step must clear a whole ring
    /// of twelve pickable checks.
    /// </summary>
    public static Vector3 GetRandomPositionForCircle(Vector3 wantedPos)
    {

        Vector3 currentPos = wantedPos;
        if (IsPickableCircle(wantedPos))
        {
            return currentPos;
        }

        bool foundPos = false;
        float rndFactor = GConfig.I.pickablePositionRandomFactor;
        try
        {
            Code.SafeDoWhile(
                () =>
                { //Random a new movement until is walkable and can see it
                    float rndX = (CRandom.I.FloatCosmetic() - 0.5f) * 2;
                    float rndY = (CRandom.I.FloatCosmetic() - 0.5f) * 1;

                    currentPos += new Vector3(rndX, rndY) * rndFactor;
                    if (Mathf.Abs(currentPos.x) > Grid.GRID_WIDTH / 2f) // Out of the grid
                    {
                        currentPos.x = 0;
                    }

                    if (Mathf.Abs(currentPos.y) > Grid.GRID_HEIGHT / 2f) // Out of the grid
                    {
                        currentPos.y = 0;
                    }

                    if (IsPickableCircle(currentPos))
                    {
                        foundPos = true;
                    }
                },
               () => !foundPos,
               100);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            Debug.LogError($"Fallback to wantedPos");
            return wantedPos;
        }

        return currentPos;
    }

    public static Vector3 GetRandomOnGridPosition()
    {
        // The sign flip on x leaves the symmetric range unchanged, giving a point across the full
        // grid width and height.
        return new Vector3(CRandom.I.FloatCosmetic(-0.5f, 0.5f)*-Grid.GRID_WIDTH, CRandom.I.FloatCosmetic(-0.5f, 0.5f)*Grid.GRID_HEIGHT);
    }
}
