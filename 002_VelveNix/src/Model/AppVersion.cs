/*
 * Carries one app version record as four plain strings (version, change notes, download URL and
 * update type), with no parsing or validation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization.Json;
using Coding4Fun.Phone.Controls;
using VelveNix.Library.Helper;

namespace VelveNix.Model
{
    public class AppVersion
    {
        public string Version { get; set; }

        public string Changes { get; set; }

        public string DownLoadUrl { get; set; }

        public string UpdateType { get; set; }
    }
}
