using UnityEngine;

/// <summary>
/// The title: any key goes on to the menus (CameraIntroController) but the arrows and accept,
/// which pick one of its buttons (its focus group); they open the options screen, the credits and
/// the news.
/// </summary>
public class TitleScreen : MonoBehaviour
{
    public ActionButton BtnOptions;
    public ActionButton BtnCredits;
    public ActionButton BtnNews;

    private void Awake()
    {
        BtnOptions.action = () => Game.I.optionsMessage.Open();
        BtnCredits.action = () => Game.I.cameraIntroController.MoveToCredits();
        BtnNews.action = () => NewsMessage.I.OpenWith();
    }
}
