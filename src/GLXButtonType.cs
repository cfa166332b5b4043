/// <summary>
/// Two button kinds: minimize is 0 and close is 1.
/// </summary>
public enum GLXButtonType
{
    kGLXButtonTypeMinimize = 0,
    kGLXButtonTypeClose = 1,
}
