// Stand-ins for two third-party libraries the app loads that no registry serves for .NET:
// Delay's LowProfileImageLoader (the members the app calls over its image cache in isolated
// storage; the stand-in loads no images, so the cache stays as the app leaves it) and
// Microsoft.Expression.Interactivity.Core's ActionCommand.
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Input;

namespace Delay
{
    public static class LowProfileImageLoader
    {
        const string CacheFolder = "ImageCache";

        /// <summary>The cache file name of an image address: its characters that a path cannot hold become '_'.</summary>
        public static string GetParsePath(string uri)
        {
            char[] name = uri.ToCharArray();
            for (int i = 0; i < name.Length; i++)
            {
                if (!char.IsLetterOrDigit(name[i]) && name[i] != '.' && name[i] != '-')
                {
                    name[i] = '_';
                }
            }
            return new string(name);
        }

        public static bool IsImageCached(Uri uri)
        {
            return IsolatedStorageFile.GetUserStoreForApplication().FileExists(CacheFolder + "/" + GetParsePath(uri.ToString()));
        }

        public static Stream LoadCachedImage(Uri uri)
        {
            return IsolatedStorageFile.GetUserStoreForApplication().OpenFile(CacheFolder + "/" + GetParsePath(uri.ToString()), FileMode.Open, FileAccess.Read);
        }
    }
}

namespace Microsoft.Expression.Interactivity.Core
{
    public sealed class ActionCommand : ICommand
    {
        readonly Action<object> action;

        public ActionCommand(Action<object> action)
        {
            this.action = action;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            action(parameter);
        }
    }
}
