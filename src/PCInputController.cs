/// <summary>
/// The mouse-and-keyboard control of the camera.
/// </summary>
public static class PCInputController
{
    public static bool ENABLED = true;
}
