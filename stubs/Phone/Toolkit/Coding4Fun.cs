// Stand-in for Coding4Fun.Phone.Controls' ToastPrompt: Show() writes the toast's title and message
// to the emulator's output instead of sliding a toast in.
using System;
using System.Windows.Media;
using PhoneStandIn;

namespace Coding4Fun.Phone.Controls
{
    public class ToastPrompt
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public ImageSource ImageSource { get; set; }

        public void Show()
        {
            Emulator.Show("Toast", (Title + " " + Message).Trim());
        }
    }
}
