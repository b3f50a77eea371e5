using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Evrelor.Helpers
{
    /// <summary>
    /// Opens the device's mail app on a new message (a mailto: link).
    /// </summary>
    public class SendEmailAndCC
    {
        public static SendEmailAndCC Instance { get; } = new SendEmailAndCC();

        /// <summary>
        /// A new message to the addresses, with the subject and the body filled in.
        /// </summary>
        public Task SendEmail(string subject, string body, List<string> to)
        {
            var link = "mailto:" + string.Join(",", to ?? new List<string>())
                + "?subject=" + Uri.EscapeDataString(subject ?? "")
                + "&body=" + Uri.EscapeDataString(body ?? "");
            return Launcher.OpenAsync(new Uri(link));
        }
    }
}
