// 替身：代替 Furion 的友好异常
namespace Furion.FriendlyException;

/// <summary>友好异常，回应为 400</summary>
public class AppFriendlyException : Exception
{
    public AppFriendlyException(string message) : base(message)
    {
    }
}

/// <summary>建立友好异常</summary>
public static class Oops
{
    public static AppFriendlyException Bah(string message) => new AppFriendlyException(message);
}
