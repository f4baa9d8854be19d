/*
 * Lists log event kinds with implicit values 0 to 2: login, logout and password change.
 */
namespace CustomerPanel.Data.Infrastructure.Logging.Const
{
    public enum LogType
    {
        Login,
        Logout,
        ChangePassword
    }
}
