/// <summary>
/// How a juxtaposing resource trait relates its two resource types (part of the effect name).
/// </summary>
public enum JuxtaposeMode
{
    Replace,
}
