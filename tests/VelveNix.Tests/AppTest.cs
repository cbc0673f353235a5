using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Phone.Controls;
using PhoneStandIn;
using Xunit;

namespace VelveNix.Tests
{
    /// <summary>
    /// Tests that run the app as the phone does, through the host, against the content server
    /// stand-in (the README's test command starts it and points http_proxy at it).
    /// </summary>
    public abstract class AppTest : PhoneTest
    {
        protected AppTest()
        {
            FreshProcess();
        }

        /// <summary>A new process on the phone: the app's and the library's static state starts over.</summary>
        protected static void FreshProcess()
        {
            foreach (var assembly in new[] { typeof(VelveNix.App).Assembly, typeof(VelveNix.Library.Helper.LocalFileHelper).Assembly })
            {
                foreach (var type in assembly.GetTypes().Where(t => t.TypeInitializer != null && !t.ContainsGenericParameters))
                {
                    type.TypeInitializer.Invoke(null, null);
                }
            }
        }

        /// <summary>Starts the app at its start page, or at the page a tile or hub item names.</summary>
        protected static void Start(string uri = null)
        {
            PhoneHost.Phone.Start(uri);
        }

        /// <summary>Starts the app and waits until the home page has its categories from the server.</summary>
        protected static MainPage StartAtHome()
        {
            Start();
            var home = WaitForPage<MainPage>();
            Assert.True(Emulator.WaitFor(() => ((ViewModel.MainPageViewModel)Application.Current.Resources["MainPageViewModelDataSource"]).IndexCategories != null, Patience));
            return home;
        }

        protected static T WaitForPage<T>() where T : PhoneApplicationPage
        {
            T page = null;
            Assert.True(Emulator.WaitFor(() => (page = Emulator.Frame.Content as T) != null, Patience),
                "the page shown is " + Emulator.Ui(() => Emulator.Frame.CurrentSource));
            Emulator.RunUntilIdle(Patience);
            return page;
        }

        protected static T Named<T>(FrameworkElement page, string name) where T : class
        {
            return Emulator.Ui(() => page.FindName(name) as T);
        }

        protected static T Resource<T>(string key) where T : class
        {
            return Emulator.Ui(() => Application.Current.Resources[key] as T);
        }

        protected static bool Until(Func<bool> condition)
        {
            return Emulator.WaitFor(condition, Patience);
        }
    }
}
