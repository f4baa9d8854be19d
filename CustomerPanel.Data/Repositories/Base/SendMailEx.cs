/*
 * Turns SmtpClient's event-based SendAsync into an awaitable Task that supports cancellation. A
 * one-time SendCompleted handler completes a TaskCompletionSource, and the token cancels the send
 * in progress.
 */
using System;
using System.ComponentModel;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Base
{

    public static class SendMailEx
    {
        public static Task SendMailExAsync(this SmtpClient @this, MailMessage message, CancellationToken token = default(CancellationToken))
        {
            // The send runs on the thread pool, and the token can cancel it before it starts.
            return Task.Run(() => SendMailExImplAsync(@this, message, token), token);
        }

        static async Task SendMailExImplAsync(SmtpClient client, MailMessage message, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var tcs = new TaskCompletionSource<bool>();
            SendCompletedEventHandler handler = null;
            // The lambda reads handler when it runs, so it removes the handler assigned below.
            Action unsubscribe = () => client.SendCompleted -= handler;
            handler = async (object s, AsyncCompletedEventArgs e) =>
            {
                unsubscribe();
                await Task.Yield();
                // The TaskCompletionSource is passed as the user state, so a completion event from
                // a different send fails this task.
                if (e.UserState != tcs)
                    tcs.TrySetException(new InvalidOperationException("Unexpected UserState"));
                else if (e.Cancelled)
                    tcs.TrySetCanceled();
                else if (e.Error != null)
                    tcs.TrySetException(e.Error);
                else
                    tcs.TrySetResult(true);
            };
            client.SendCompleted += handler;
            try
            {
                client.SendAsync(message, tcs);
                // While the send is awaited, cancelling the token calls SendAsyncCancel, which
                // raises a cancelled completion.
                using (token.Register(() => client.SendAsyncCancel(), false))
                {
                    await tcs.Task;
                }
            }
            finally
            {
                // Removes the handler even when SendAsync throws; removing it a second time after
                // the event has fired has no effect.
                unsubscribe();
            }
        }
    }

}
