using Cat.Localization;

/// <summary>
/// A step of the tutorial: shown when its hint hands on to it (or forced), it completes its section
/// when closed. Its text says what the section is about; the story goes on under it.
/// </summary>
public class TutorialInstance : MessagePanel
{
    public TutorialController.TutorialSection section;
    public TextUI textUI;

    public void ForceShow()
    {
        textUI.Text = LocalizationEngine.GetText("tutorial_" + section);
        Game.I.tutorialController.SetCurrent(this);
        Show();
        PlaceInTheMiddle();
    }

    public override void CloseMessage(bool forceClear = false)
    {
        Hide();
        Game.I.tutorialController.CompleteSection(section);
    }
}
