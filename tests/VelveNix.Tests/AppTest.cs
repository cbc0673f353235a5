using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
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

        /// <summary>The static fields of the app's assemblies as a new process has them.</summary>
        static readonly Dictionary<FieldInfo, object> initialStatics = new Dictionary<FieldInfo, object>();

        /// <summary>Taken when the tests load, before any of them has run the app.</summary>
        [ModuleInitializer]
        internal static void TakeInitialStatics()
        {
            var assemblies = new[] { typeof(VelveNix.App).Assembly, typeof(VelveNix.Library.Helper.LocalFileHelper).Assembly, typeof(LiveTilesTaskAgent.ScheduledAgent).Assembly };
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters && !t.IsDefined(typeof(CompilerGeneratedAttribute), false)))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                {
                    initialStatics[field] = field.GetValue(null);
                }
            }
        }

        /// <summary>A new process on the phone: the app's static state starts over (objects made anew).</summary>
        protected static void FreshProcess()
        {
            foreach (var pair in initialStatics)
            {
                object value = pair.Value;
                if (value != null && !(value is string) && !(value is Delegate) && !value.GetType().IsValueType)
                {
                    value = Activator.CreateInstance(value.GetType());
                }
                pair.Key.SetValue(null, value);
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
