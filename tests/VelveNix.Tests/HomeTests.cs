using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Phone.Notification;
using Microsoft.Phone.Scheduler;
using PhoneStandIn;
using VelveNix.Library.Helper;
using VelveNix.View;
using VelveNix.ViewModel;
using Xunit;

namespace VelveNix.Tests
{
    public class HomeTests : AppTest
    {
        [Fact]
        public void Home_page_loads_focus_categories_rankings_and_schedules_the_agent()
        {
            StartAtHome();
            var vm = Resource<MainPageViewModel>("MainPageViewModelDataSource");
            Assert.True(Until(() => vm.EasyRanks != null && vm.EasyRanks.Count > 0));
            Assert.True(Until(() => ScheduledActionService.Find("DORDATORAgent") != null));
            Assert.NotNull(vm.Focus);
            Assert.Contains(vm.IndexCategories, c => c.Name == "电视剧");
            Assert.Equal("2.1", VelveNix.App.LatestVersion);
            Assert.Null(Emulator.Terminated);
        }

        [Fact]
        public void Push_channel_is_opened_bound_and_its_address_kept()
        {
            StartAtHome();
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            Assert.True(Until(() => store.FileExists("VelveNixSettings.dat")));
            var channel = HttpNotificationChannel.Find("VelveNixUpadatesChannel");
            using (var reader = new StreamReader(store.OpenFile("VelveNixSettings.dat", FileMode.Open)))
            {
                Assert.Equal(channel.ChannelUri.ToString(), reader.ReadLine());
            }
            Assert.True(channel.IsShellToastBound);
        }

        [Fact]
        public void Tombstoned_detail_page_comes_back_with_its_album_and_device_id()
        {
            StartAtHome();
            var album = Emulator.Ui(() => VelveNix.App.AppAlbums.First(a => a.EpisodeCollection.Count > 1));
            Emulator.Ui(() => Resource<AlbumViewModel>("AlbumViewModelDataSource").SmallCurrentAlbum = new Model.SmallAlbum { Id = album.Id });
            Emulator.Navigate("/View/DetailPage.xaml");
            WaitForPage<DetailPage>();

            Emulator.Deactivate();
            Emulator.Tombstone();
            FreshProcess();
            Emulator.Reactivate(typeof(VelveNix.App));

            WaitForPage<DetailPage>();
            var avm = Resource<AlbumViewModel>("AlbumViewModelDataSource");
            Assert.True(Until(() => avm.DetailData != null && avm.DetailData.Count == album.EpisodeCollection.Count));
            Assert.Equal(album.Id, avm.CurrentAlbum.Id);
            Assert.Equal(DeviceInfo.GetDeviceUniqueId(), VelveNix.App.CurrentContext.Did);
            Assert.Null(Emulator.Terminated);
        }

        [Fact]
        public void Closing_sends_the_exit_ping()
        {
            StartAtHome();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            try
            {
                Task<string> received = ReadRequestLine(listener);
                Emulator.Close();
                Assert.True(received.Wait(Patience));
                Assert.Equal("GET " + UrlHelper.MakeExitAppUrl() + " HTTP/1.1", received.Result);
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
                listener.Stop();
            }
        }

        /// <summary>Answers one proxied request with an empty 200 and gives its request line.</summary>
        static async Task<string> ReadRequestLine(TcpListener listener)
        {
            using (var client = await listener.AcceptTcpClientAsync())
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string line = await reader.ReadLineAsync();
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                await stream.WriteAsync(answer, 0, answer.Length);
                return line;
            }
        }
    }
}
