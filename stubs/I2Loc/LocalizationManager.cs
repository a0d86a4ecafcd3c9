// Stand-in for I2.Loc (I2 Localization): src imports the namespace in 5 files but uses none of its types (the game
// localises through its own Cat.Localization). A namespace only exists in a referenced assembly through a type, so
// the package's manager class is here, empty.
namespace I2.Loc
{
    public static class LocalizationManager
    {
    }
}
