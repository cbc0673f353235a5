// Stand-in for Microsoft.Phone.Tasks (the launchers): Show() writes what the phone would open
// (the e-mail or SMS editor with its text, the Marketplace page) to the emulator's output. As on
// the phone, the e-mail editor is opened from the UI thread only.
using System;
using System.Windows;
using PhoneStandIn;

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType { Applications = 1, Music = 2 }

    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            if (!Deployment.Current.Dispatcher.CheckAccess())
            {
                throw new UnauthorizedAccessException("Invalid cross-thread access.");
            }
            Emulator.Show("Email", "to " + To + ", subject " + Subject + ": " + Body);
        }
    }

    public sealed class SmsComposeTask
    {
        public string To { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            Emulator.Show("Sms", "to " + To + ": " + Body);
        }
    }

    public sealed class MarketplaceDetailTask
    {
        public string ContentIdentifier { get; set; }
        public MarketplaceContentType ContentType { get; set; }

        public void Show()
        {
            Emulator.Show("Marketplace", "detail of " + ContentIdentifier);
        }
    }

    public sealed class MarketplaceReviewTask
    {
        public void Show()
        {
            Emulator.Show("Marketplace", "review of this app");
        }
    }
}
