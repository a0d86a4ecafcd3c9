/// <summary>
/// Flips the target menu between phases on each press: a shown menu is set to hinted, and a menu in
/// any other phase is set to shown.
/// </summary>
public class HidingMenuToggler : AbstractMenuButton
{
    public HidingMenuHandler targetMenu;

    public override void PerformLogic(bool isOn)
    {
        if (this.targetMenu.IsPhase(HidingMenuHandler.HidingMenuPhase.SHOWN))
        {
            this.targetMenu.SetPhaseHinted(false, false);
            return;
        }
        this.targetMenu.SetPhaseShown(false, false);
    }
}
