/// <summary>
/// A notification shown over a game element, with its icon from SpritesHandler.GetNotificationSprite.
/// </summary>
public enum NotificationType
{
    NONE,
}
