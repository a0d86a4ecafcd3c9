// Stand-in for UnityEngine.Cursor and CursorLockMode (Unity engine): the OS cursor's settings, kept as told; nothing is shown.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
    }
}
