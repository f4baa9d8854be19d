/*
 * Holds one toast's title, text, type and sticky flag; serializable like the Toastr containing it.
 */
using System;

namespace CustomerPanel.Toast
{
    [Serializable]
    public class ToastMessage
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public ToastType ToastType { get; set; }

        public bool IsSticky { get; set; }
    }
}
