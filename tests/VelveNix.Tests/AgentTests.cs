/*
 * Pins tiles through the emulator, starts the app at home, runs the background agent through
 * PhoneHost, then reads each tile's data back to check what the agent changed. Album tiles are
 * named by a detail-page URI and channel tiles by a list-page URI. Tile looks up a pinned tile by
 * that exact URI.
 */
using System.Linq;
using Microsoft.Phone.Shell;
using PhoneStandIn;
using Xunit;

namespace VelveNix.Tests
{
    public class AgentTests : AppTest
    {
        const string AlbumTile = "/View/DetailPage.xaml?FromDetail=DetailPage100004_2";
        const string ChannelTile = "/View/ListTest.xaml?FromChannel=Channel2";

        /// <summary>
        /// First throws when no pinned tile has this exact URI, so reading a tile the test did not
        /// pin fails here instead of returning null.
        /// </summary>
        static StandardTileData Tile(string uri)
        {
            return ShellTile.ActiveTiles.First(t => t.NavigationUri.OriginalString == uri).Data;
        }

        [Fact]
        public void Agent_refreshes_pinned_album_and_channel_tiles()
        {
            const string secondAlbum = "/View/DetailPage.xaml?FromDetail=DetailPage100001_2";
            Emulator.PinTile(AlbumTile);
            Emulator.PinTile(secondAlbum);
            Emulator.PinTile(ChannelTile);
            StartAtHome();

            var agent = PhoneHost.Phone.RunAgent(Patience);

            Assert.True(agent.IsComplete);
            // With an expected value, Assert.Single needs exactly one matching entry, so the agent
            // reported completion once even with three tiles pinned.
            Assert.Single(Emulator.Shown, "Agent: NotifyComplete");
            Assert.Equal(1, Tile(secondAlbum).Count);
            // Unlike the second album's count above, these are checked through Until. The 12
            // matches the episode count the detail tests list for album 100004.
            Assert.True(Until(() => Tile(AlbumTile).Count == 12 && Tile(ChannelTile).BackTitle != null));
            Assert.Equal("青石巷", Tile(ChannelTile).BackTitle);
            Assert.Equal("http://media.sylevo.example/img/100004.png", Tile(ChannelTile).BackBackgroundImage.ToString());
        }

        [Fact]
        public void Agent_shortens_long_titles_and_leaves_tiles_the_server_refuses()
        {
            const string unknownAlbum = "/View/DetailPage.xaml?FromDetail=DetailPage999999_2";
            const string entertainment = "/View/ListTest.xaml?FromChannel=Channel7";
            Emulator.PinTile(unknownAlbum);
            Emulator.PinTile(entertainment);
            StartAtHome();

            PhoneHost.Phone.RunAgent(Patience);

            Assert.True(Until(() => Tile(entertainment).BackTitle != null));
            Assert.Equal("片场直击：新片...", Tile(entertainment).BackTitle);
            // The tile of an album the server refuses keeps its Count unset.
            Assert.Null(Tile(unknownAlbum).Count);
        }

        [Fact]
        public void Agent_completes_when_it_updates_no_tile()
        {
            StartAtHome();
            Assert.True(PhoneHost.Phone.RunAgent(Patience).IsComplete);

            Emulator.PinTile("/View/DetailPage.xaml?FromDetail=DetailPage999999_2");
            Assert.True(PhoneHost.Phone.RunAgent(Patience).IsComplete);
        }
    }
}
