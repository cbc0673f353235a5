/*
 * Gives every test a clean phone. The constructor resets the emulator and deletes every file and
 * directory in the app's isolated store. The assembly attribute turns off parallel runs, because
 * all tests share the emulator and the store.
 */
using System;
using System.IO.IsolatedStorage;
using PhoneStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelveNix.Tests
{
    /// <summary>Each test starts on a fresh phone: no app, no tiles or settings, an empty store.</summary>
    public abstract class PhoneTest
    {
        protected PhoneTest()
        {
            Emulator.Reset();
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            Wipe(store, "");
        }

        /// <summary>
        /// Deletes files first, then each subdirectory depth-first, because DeleteDirectory needs
        /// the directory to be empty.
        /// </summary>
        static void Wipe(IsolatedStorageFile store, string dir)
        {
            foreach (string file in store.GetFileNames(dir + "*"))
            {
                store.DeleteFile(dir + file);
            }
            foreach (string sub in store.GetDirectoryNames(dir + "*"))
            {
                Wipe(store, dir + sub + "/");
                store.DeleteDirectory(dir + sub);
            }
        }

        protected static readonly TimeSpan Patience = TimeSpan.FromSeconds(20);
    }
}
