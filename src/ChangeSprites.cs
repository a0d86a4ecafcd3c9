/*
 * Gives every SpriteRenderer on this object and its children a sprite chosen from chosenSprites,
 * at Awake when activeAtAwake is set.
 */
using UnityEngine;
public class ChangeSprites : MonoBehaviour
{
    public Sprite[] chosenSprites;
    public bool activeAtAwake;

    public void Awake()
    {
        if (activeAtAwake)
        {
            Trigger();
        }
    }

    public void Trigger()
    {
        foreach (SpriteRenderer sr in transform.GetComponentsInChildren<SpriteRenderer>())
        {
            // A separate pick is made for each renderer.
            sr.sprite = chosenSprites.ChooseOne();
        }
    }
}
