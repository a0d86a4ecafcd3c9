/// <summary>
/// A UI that changes with the input system (StaticInput.RegisterUI).
/// </summary>
public interface IControllerUI
{
    void OnChangeInputSystem();
}
