/// <summary>
/// The game's input actions; StaticInput binds each to a key per input system. COUNT sizes the
/// binding arrays of OConfig.
/// </summary>
public enum GameInput
{
    NONE = 0,
    mainAction = 1,
    secondaryAction = 2,
    back = 3,
    accept = 4,
    passTurn = 5,
    pause = 6,
    openResearch = 7,
    optionAgepedia = 8,
    optionHints = 9,
    moveUp = 10,
    moveDown = 11,
    moveLeft = 12,
    moveRight = 13,
    cameraUp = 14,
    cameraDown = 15,
    cameraLeft = 16,
    cameraRight = 17,
    cameraPan = 18,
    cameraZoomIn = 19,
    cameraZoomOut = 20,
    AnalogCameraPan_Joystick = 21,
    shift = 22,
    takeScreenshot = 23,
    COUNT = 24
}
