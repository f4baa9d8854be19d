/*
 * Collects toast messages in the order they are added, with two display flags that are false by
 * default. AddToastMessage builds a non-sticky message, appends it and returns it so the caller
 * can still change it.
 */
using System;
using System.Collections.Generic;

namespace CustomerPanel.Toast
{
    [Serializable]
    public class Toastr
    {
        public bool ShowNewestOnTop { get; set; }
        public bool ShowCloseButton { get; set; }

        public List<ToastMessage> ToastMessages { get; set; }

        public Toastr()
        {
            ToastMessages = new List<ToastMessage>();
            ShowNewestOnTop = false;
            ShowCloseButton = false;
        }

        public ToastMessage AddToastMessage(string title, string message, ToastType toastType)
        {
            var toastMessage = new ToastMessage
            {
                Title = title,
                Message = message,
                ToastType = toastType
            };

            ToastMessages.Add(toastMessage);

            return toastMessage;
        }
    }
}
