/*
 * Four toast message kinds with implicit values 0 to 3, Error first.
 */
namespace CustomerPanel.Toast
{
    public enum ToastType
    {
        Error,
        Info,
        Success,
        Warning
    }
}
