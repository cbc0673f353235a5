using System.Collections.ObjectModel;
using System.Xml.Linq;
using VelveNix.Library.Helper;

namespace VelveNix.Model
{
    /// <summary>
    /// Reads the server's envelope and the local history and download files, and writes the album
    /// records those files hold. A record is
    /// album(album_id, category_id, title, img, TvSets, episode_count,
    /// episodes/episode(order, tv_id, tv_name, url, start_time, end_time, tv_file_len, tv_duration,
    /// played_time, desc)), with one episode: the one played or downloaded.
    /// </summary>
    public class XmlDataPraser
    {
        public static XElement GetHeaderNode(XDocument doc)
        {
            return doc.Element("response").Element("header");
        }

        public static XElement GetResultNode(XDocument doc)
        {
            return doc.Element("response").Element("result");
        }

        /// <summary>
        /// One SmallAlbum per album record under root; other children (the history file's
        /// "someAlbum" seeds) are skipped. First_Tv_ID is the record's episode tv_id and
        /// DownloadedVideoTitle its tv_name.
        /// </summary>
        public static ObservableCollection<SmallAlbum> GetHisSmallAlbumCollection(XElement root)
        {
            ObservableCollection<SmallAlbum> albums = new ObservableCollection<SmallAlbum>();
            foreach (XElement item in root.Elements("album"))
            {
                SmallAlbum album = new SmallAlbum();
                album.Id = Utility.ToInt32(item.Element("album_id").Value);
                album.CategoryId = Utility.ToInt32(item.Element("category_id").Value);
                album.Title = item.Element("title").Value;
                album.ImgUrl = item.Element("img").Value;
                album.TvSets = Utility.ToInt32(item.Element("TvSets").Value);
                album.EpisodeCount = Utility.ToInt32(item.Element("episode_count").Value);
                album.First_Tv_ID = Utility.ToInt32(item.Element("episodes").Element("episode").Element("tv_id").Value);
                album.DownloadedVideoTitle = item.Element("episodes").Element("episode").Element("tv_name").Value;
                albums.Add(album);
            }
            return albums;
        }

        /// <summary>
        /// result holds faq elements, each with a question and an answer.
        /// </summary>
        public static MoreInfo GetDORDATORMoreInfo(XElement result)
        {
            MoreInfo info = new MoreInfo();
            info.FAQs = new ObservableCollection<FAQ>();
            foreach (XElement item in result.Elements("faq"))
            {
                FAQ faq = new FAQ();
                faq.Question = item.Element("question").Value;
                faq.Answer = item.Element("answer").Value;
                info.FAQs.Add(faq);
            }
            return info;
        }

        /// <summary>
        /// The record of the album's current episode (CurrentPlayEpisode must be set).
        /// </summary>
        public static XElement GetAlbumXml(Album album)
        {
            Episode episode = album.CurrentPlayEpisode;
            return MakeAlbumXml(album, episode.Order, episode.Id, episode.Name, episode.EpisodeUrl,
                episode.StartTime, episode.EndTime, episode.FileLen, episode.TvDuration);
        }

        /// <summary>
        /// The record of one episode chosen for download.
        /// </summary>
        public static XElement GetAlbumXml2(Album album, SmallEpisode episode)
        {
            return MakeAlbumXml(album, episode.Order, episode.Id, episode.Name, episode.EpisodeUrl,
                episode.StartTime, episode.EndTime, episode.FileLen, episode.TvDuration);
        }

        /// <summary>
        /// The record of the album's first episode, where playing a whole album starts.
        /// </summary>
        public static XElement GetPlayAlbumXml(Album album)
        {
            Episode episode = album.EpisodeCollection[0];
            return MakeAlbumXml(album, episode.Order, episode.Id, episode.Name, episode.EpisodeUrl,
                episode.StartTime, episode.EndTime, episode.FileLen, episode.TvDuration);
        }

        /// <summary>
        /// A new record starts unwatched: played_time and desc are "0".
        /// </summary>
        private static XElement MakeAlbumXml(Album album, int order, int tvId, string tvName, string url,
            int startTime, int endTime, string fileLen, int tvDuration)
        {
            return new XElement("album",
                new XElement("album_id", album.Id),
                new XElement("category_id", album.CategoryId),
                new XElement("title", album.Title),
                new XElement("img", album.ImgUrl),
                new XElement("TvSets", album.TvSets),
                new XElement("episode_count", album.EpisodeCount),
                new XElement("episodes",
                    new XElement("episode",
                        new XElement("order", order),
                        new XElement("tv_id", tvId),
                        new XElement("tv_name", tvName),
                        new XElement("url", url),
                        new XElement("start_time", startTime),
                        new XElement("end_time", endTime),
                        new XElement("tv_file_len", fileLen),
                        new XElement("tv_duration", tvDuration),
                        new XElement("played_time", 0),
                        new XElement("desc", 0))));
        }
    }
}
