/// <summary>
/// World element whose FinalDestroy stops its coroutines, then destroys its GameObject and itself.
/// </summary>
public class MyObject : GameWorldElement
{
    public void FinalDestroy()
    {
        StopAllCoroutines();
        Destroy(gameObject);
        Destroy(this);
    }
}
