/*
 * Adds a toast to the controller's TempData, reusing any Toastr already stored there, so several
 * messages share one list that the next request can read.
 */
using System.Web.Mvc;

namespace CustomerPanel.Toast
{
    public static class ControllerExtensions
    {
        public static ToastMessage AddToastMessage(this Controller controller, string title, string message, ToastType toastType = ToastType.Info)
        {
            var toastr = controller.TempData["Toastr"] as Toastr;
            toastr = toastr ?? new Toastr();

            var toastMessage = toastr.AddToastMessage(title, message, toastType);

            controller.TempData["Toastr"] = toastr;

            return toastMessage;
        }
    }
}
