/*
 * Test element that loops JumpsCO on its own PixelTransform from Awake, using inspector-set
 * period, wave period and magnitudes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestAnimVisualElement : GameVisualElement
{
    public float period;
    public float wave_period;
    public float xx;
    public float yy;
    
    private void Awake()
    {
        StartCoroutine(TestCO());
    }

    private IEnumerator TestCO()
    {
        while (true)
        {
            yield return JumpsCO(pixelTransform, period, wave_period, xx, yy);
        }
    }
}
