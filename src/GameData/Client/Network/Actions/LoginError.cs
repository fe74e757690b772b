/*
 * Login error codes; None has value 0 and is also the enum's default.
 */
namespace GameLogic
{
    // 登录错误码
    public enum LoginError
    {
        None = 0,
    }
}
