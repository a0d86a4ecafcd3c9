using System.Collections;
using UnityEngine;

/// <summary>
/// The menu of the story in play, opened by the back or pause input (GameMenuInput); it pauses the
/// flow while shown. From it: back to the game, the options screen, or the title with the story
/// saved, to be continued from the current slot menu.
/// </summary>
public class GameMenu : MessagePanel
{
    private static GameMenu _instance;
    public static GameMenu I => _instance;

    public ActionButton BtnResume;
    public ActionButton BtnOptions;
    public ActionButton BtnTitle;

    public override void Awake()
    {
        _instance = this;
        base.Awake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        BtnResume.action = () => CloseMessage();
        BtnOptions.action = () => Game.I.optionsMessage.Open();
        BtnTitle.action = ToTitle;
    }

    /// <summary>
    /// Saved as when the game closes (Game.OnApplicationQuit), then dropped for the title.
    /// </summary>
    private void ToTitle()
    {
        CloseMessage();
        if (GConfig.I.enableLoading && !Game.I.saveData.gameEnded)
        {
            Game.I.SaveGame();
        }
        Game.I.StartCoroutine(ToTitleCO());
    }

    private static IEnumerator ToTitleCO()
    {
        yield return Game.I.ClearGame();
        Game.I.ShowTitle();
    }
}
