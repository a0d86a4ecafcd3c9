using UnityEngine;

/// <summary>
/// Watches the back and pause inputs for the game menu, which is inactive while hidden: they open it
/// while the village can be played and nothing else took them (a building being placed, a panel
/// open, as at the end of the last frame, so a back that just closed one opens nothing); back closes
/// it again unless the options screen is open over it.
/// </summary>
public class GameMenuInput : MonoBehaviour
{
    private bool free;

    private void Update()
    {
        GameMenu menu = GameMenu.I;
        if (!Game.Ready || menu == null || Game.I.optionsMessage.IsOpen)
        {
            return;
        }
        if (menu.IsOpen)
        {
            if (StaticInput.InputDown(GameInput.back))
            {
                menu.CloseMessage();
            }
        }
        else if (free && (StaticInput.InputDown(GameInput.back) || StaticInput.InputDown(GameInput.pause)))
        {
            menu.OpenMenu();
        }
    }

    private void LateUpdate()
    {
        free = Game.Ready && Game.I.CanAct() && InputEnabler.Instance.CanInteractInGame
            && !Game.I.BuildingPlacementHandler.IsChoosingPosition() && !Game.I.optionsMessage.IsOpen;
    }
}
