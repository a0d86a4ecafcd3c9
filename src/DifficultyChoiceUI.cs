/// <summary>
/// The tab of a difficulty in the new game menu: selecting it sets the story's difficulty. The
/// hardest one needs a mastery level of the chosen elder.
/// </summary>
public class DifficultyChoiceUI : TabButton
{
    public DifficultyChoice difficulty;

    public override void SetSelected(bool choice)
    {
        base.SetSelected(choice);
        if (choice && Game.Ready && Game.I.difficultyHandler.GetCurrentDifficultyChoice() != difficulty)
        {
            Game.I.difficultyHandler.SetDifficultyChoice(difficulty);
        }
    }

    /// <summary>
    /// Can be chosen unless it is the hardest and the current elder has no mastery yet. The tutorial's tab
    /// shows while the tutorial is on.
    /// </summary>
    public void RefreshEnabling()
    {
        if (difficulty == DifficultyChoice.TUTORIAL)
        {
            gameObject.SetActiveFast(GConfig.I.enableTutorial);
        }
        bool enabledChoice = true;
        if (difficulty == DifficultyChoice.VERYHARD && Game.Ready)
        {
            var def = Game.I.elderDefinitionHandler.GetCurrentElderDefinition();
            int mastery = 0;
            if (def != null && Game.I.elderDefinitionHandler.additionalElderDefData.TryGetValue(def.ID, out var data))
            {
                mastery = data.reachedMasteryLevel;
            }
            enabledChoice = mastery > 0;
        }
        SetInteractable(enabledChoice);
        Locked = !enabledChoice;
    }

    public bool Locked { get; private set; }

    public override bool CanInteract()
    {
        return !Locked && base.CanInteract();
    }
}
