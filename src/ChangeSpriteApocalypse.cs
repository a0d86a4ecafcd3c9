/*
 * Swaps this object's Image or SpriteRenderer sprite to apocalypseSprite when the apocalypse
 * starts and restores the sprite it had at Start on reset. It subscribes to both game events at
 * Start and applies the apocalypse sprite at once if the apocalypse has already arrived.
 */
using UnityEngine;
using UnityEngine.UI;
public class ChangeSpriteApocalypse : MonoBehaviour
{
    public Sprite apocalypseSprite;
    Sprite initialSprite;

    private bool isImage = false;



    void Start()
    {
        Image image = GetComponent<Image>();
        // Without an Image, the object must carry a SpriteRenderer, or reading its sprite fails.
        isImage = image != null;

        if (isImage)
        {
            initialSprite = image.sprite;
        }
        else
        {
            initialSprite = GetComponent<SpriteRenderer>().sprite;
        }

        Game.I.onResetApocalypse += ResetState;
        Game.I.onStartApocalypse += StartApocalypse;

        if (Game.I.eventController.ApocalypseHasArrived())
        {
            StartApocalypse();
        }
    }

    void ResetState()
    {
        if (isImage)
        {
            GetComponent<Image>().sprite = initialSprite;
        }
        else
        {
            GetComponent<SpriteRenderer>().sprite = initialSprite;
        }
    }

    void StartApocalypse()
    {
        if (isImage)
        {
            GetComponent<Image>().sprite = apocalypseSprite;
        }
        else
        {
            GetComponent<SpriteRenderer>().sprite = apocalypseSprite;
        }
    }
}
