/*
 * A pop-up that shows a scale change as an icon and a sign, then drifts upward and destroys
 * itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScaleDeltaPopUp : GameUIElement
{
    public AnimationCurve animationCurve;
    public Image scaleImage;
    public Image signImage;

    public Sprite plusSign;
    public Sprite minusSign;

    public float moveHeight = 20f; 
    public float movePeriod = 0.5f; 

    public void Set(int value, ScaleDefinition scale)
    {
        // A positive value shows the bad sprite with a minus sign; zero or below shows the good
        // sprite with a plus.
        if(value > 0)
            scaleImage.sprite = scale.badSprite;
        else
            scaleImage.sprite = scale.goodSprite;

        if(value > 0)
            signImage.sprite = minusSign;
        else
            signImage.sprite = plusSign;
    }

    public void Animate()
    {
        StartCoroutine(AnimateCO());
    }

    public IEnumerator AnimateCO()
    {
        var totTime = movePeriod;
        var time = 0f;
        var initPos = transform.localPosition;
        var finalPos = initPos + Vector3.up*moveHeight;
        while(time < totTime)
        {
            time+= Time.deltaTime;
            // The curve is sampled at elapsed seconds. The object rises toward moveHeight units up
            // and is destroyed once movePeriod seconds have passed.
            var t = animationCurve.Evaluate(time);
            transform.localPosition = Vector3.Lerp(initPos, finalPos, t);
            yield return null;
        }
        Destroy(gameObject);
        yield break;
    }
}
