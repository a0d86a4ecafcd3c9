/// <summary>
/// Shows a trait as TraitIconUI does, plus its duration as text.
/// </summary>
public class TraitWithDurationIconUI:TraitIconUI
{
    public TextUI numberTextUI;
    public void Assign(ParTraitWithDuration parTraitAndDuration)
    {
        Assign(parTraitAndDuration.trait);
        numberTextUI.Text = parTraitAndDuration.duration.ToString();
    }
}
