/*
 * Keeps two XML documents in the application's isolated storage: a config file and a viewing
 * history file, both in the history directory. Every operation opens the store, loads the whole
 * document with XElement.Load and closes the stream. It then changes the tree in memory and
 * rewrites the file through a FileMode.Create stream, which truncates it first. The config methods
 * merge one named child element per call. The history methods keep album elements most recent
 * first, capped at twenty children. The public static isHisExist flag is the only shared state and
 * is set when the history document is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using VelveNix.Library;

namespace VelveNix.Library.Helper
{
    public class LocalFileHelper
    {
        private const string _configDir = "history";
        /// <summary>
        /// Config and history share the history directory, so a config file created by
        /// AddConfigNode gets the same seeded root as the history file.
        /// </summary>
        private const string _configFileName = "history/config.xml";

        private const string _historyName = "history/history.xml";
        private const string _historyDir = "history";
        /// <summary>
        /// Set to true by GetHistoryDoc when the history file is found; nothing in this class sets
        /// it back to false, not even HistoryClear.
        /// </summary>
        public static bool isHisExist = false;
        #region Config

        /// <summary>
        /// Returns the root of config.xml, or null when that file has not been created yet.
        /// </summary>
        public static XElement GetConfigXml()
        {
            return GetConfigXml(_configFileName);
        }

        /// <summary>
        /// Reads any store-relative path; the stream is closed before returning, so the caller
        /// holds only the parsed tree.
        /// </summary>
        public static XElement GetConfigXml(String filePath)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(filePath))
            {
                IsolatedStorageFileStream file = null;
                file = store.OpenFile(filePath, FileMode.Open, FileAccess.ReadWrite);
                XElement rootElement = XElement.Load(file);
                file.Close();
                return rootElement;
            }
            return null;
        }

        /// <summary>
        /// Runs when config.xml is missing: it first creates the directory and a seeded file, so
        /// the element lands in a document whose root is named history and which already holds two
        /// someAlbum children.
        /// </summary>
        private static void AddConfigNode(XElement element)
        {
            CreateFileAndDirectory(_configDir, _configFileName);
            AddConfigNode(element, _configFileName);
        }

        /// <summary>
        /// Puts the element first under the root; does nothing if the file does not exist.
        /// </summary>
        private static void AddConfigNode(XElement element, string filePath)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(filePath))
            {
                IsolatedStorageFileStream file = null;
                file = store.OpenFile(filePath, FileMode.Open, FileAccess.ReadWrite);
                XElement rootElement = XElement.Load(file);
                file.Close();
                rootElement.AddFirst(element);

                // FileMode.Create truncates the existing file, so the whole modified tree replaces
                // the old content.
                file = new IsolatedStorageFileStream(filePath, FileMode.Create, store);
                rootElement.Save(file);
                file.Close();
            }
        }

        /// <summary>
        /// Merges a named settings node into config.xml, creating the file when needed.
        /// </summary>
        public static void UpdateConfigNode(XElement element)
        {
            UpdateConfigNode(element, _configFileName);
        }
        private static void UpdateConfigNode(XElement element, string filePath)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(filePath))
            {
                IsolatedStorageFileStream file = null;
                file = store.OpenFile(filePath, FileMode.Open, FileAccess.ReadWrite);
                XElement rootElement = XElement.Load(file);
                file.Close();

                // An empty root simply takes the element as its first child.
                if (!rootElement.HasElements)
                {
                    rootElement.AddFirst(element);
                }
                else
                {
                    // Nodes are matched by element name only, so only the first child with that
                    // name is ever updated.
                    var storedElement = rootElement.Element(element.Name);
                    if (storedElement == null)
                    {
                        rootElement.Add(element);
                    }
                    else
                    {
                        // For a node that is already stored, only RemindType and RemindTime are
                        // touched; other children of the passed element are ignored.
                        var remindTypeElement = rootElement.Element(element.Name).Element("RemindType");
                        if (remindTypeElement == null)
                        {
                            // A stored node lacking RemindType gets NetworkHelper.Remind_EveryTime
                            // rather than the passed value.
                            rootElement.Element(element.Name).Add(new XElement("RemindType",NetworkHelper.Remind_EveryTime));
                        }
                        else
                        {
                            // Requires the passed element to carry a RemindType child whenever the
                            // stored node already has one.
                            remindTypeElement.Value = element.Element("RemindType").Value;
                        }

                        var remindTimeElement = rootElement.Element(element.Name).Element("RemindTime");
                        if (remindTimeElement == null)
                        {
                            // RemindTime starts at "0" the first time it is missing.
                            rootElement.Element(element.Name).Add(new XElement("RemindTime","0"));
                        }
                        else
                        {
                            // RemindTime counts calls rather than copying the passed value: a
                            // stored "3" becomes "4" after parsing through Utility.ToInt32.
                            remindTimeElement.Value = (Utility.ToInt32(remindTimeElement.Value) + 1).ToString();
                        }
                    }
                }

                file = new IsolatedStorageFileStream(filePath, FileMode.Create, store);
                rootElement.Save(file);
                file.Close();
            }
            else
            {
                // With no file yet, the passed element is stored as is, with whatever RemindType
                // and RemindTime it carries.
                AddConfigNode(element);
            }
        }
        /// <summary>
        /// Same merge as UpdateConfigNode, but on a node that is already stored it changes a
        /// FirstSkip flag instead of the remind fields.
        /// </summary>
        public static void UpdateConfigNode2(XElement element)
        {
            UpdateConfigNode2(element, _configFileName);
        }
        private static void UpdateConfigNode2(XElement element, string filePath)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(filePath))
            {
                IsolatedStorageFileStream file = null;
                file = store.OpenFile(filePath, FileMode.Open, FileAccess.ReadWrite);
                XElement rootElement = XElement.Load(file);

                file.Close();

                if (!rootElement.HasElements)
                {
                    rootElement.AddFirst(element);
                }
                else
                {
                    var storedElement = rootElement.Element(element.Name);
                    if (storedElement == null)
                    {
                        rootElement.Add(element);
                    }
                    else
                    {
                        // A missing FirstSkip is added as "True" and an existing one is set to
                        // "False". Two successive calls on a stored node without the flag
                        // therefore leave "True", then "False", and it stays "False" after that.
                        var firstSkipElement = rootElement.Element(element.Name).Element("FirstSkip");
                        if (firstSkipElement == null)
                        {
                            rootElement.Element(element.Name).Add(new XElement("FirstSkip", "True"));
                        }
                        else
                        {
                            firstSkipElement.Value = "False";
                           
                        }

                        
                    }
                }

                file = new IsolatedStorageFileStream(filePath, FileMode.Create, store);
                rootElement.Save(file);
                file.Close();
            }
            else
            {
                AddConfigNode(element);
            }
        }
        public static void UpdateConfigNode3(XElement element)
        {
            UpdateConfigNode3(element, _configFileName);
        }
        /// <summary>
        /// Same flow as UpdateConfigNode2, with FirstShellTile as the flag.
        /// </summary>
        private static void UpdateConfigNode3(XElement element, string filePath)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(filePath))
            {
                IsolatedStorageFileStream file = null;
                file = store.OpenFile(filePath, FileMode.Open, FileAccess.ReadWrite);
                XElement rootElement = XElement.Load(file);

                file.Close();

                if (!rootElement.HasElements)
                {
                    rootElement.AddFirst(element);
                }
                else
                {
                    var storedElement = rootElement.Element(element.Name);
                    if (storedElement == null)
                    {
                        rootElement.Add(element);
                    }
                    else
                    {
                        // First call on a stored node without the flag writes "True"; every later
                        // call writes "False".
                        var firstShellTileElement = rootElement.Element(element.Name).Element("FirstShellTile");
                        if (firstShellTileElement == null)
                        {
                            rootElement.Element(element.Name).Add(new XElement("FirstShellTile", "True"));
                        }
                        else
                        {
                            firstShellTileElement.Value = "False";

                        }


                    }
                }

                file = new IsolatedStorageFileStream(filePath, FileMode.Create, store);
                rootElement.Save(file);
                file.Close();
            }
            else
            {
                AddConfigNode(element);
            }
        }
        #endregion

        #region History
        /// <summary>
        /// Seeds the default history file and its directory.
        /// </summary>
        private static void CreateFileAndDirectory()
        {
            CreateFileAndDirectory(_historyDir, _historyName);
        }

        /// <summary>
        /// Creates the directory if needed, and a new file only if none exists. The new file's root
        /// is history, with two someAlbum children holding 1 and 2. An existing file is never
        /// overwritten.
        /// </summary>
        private static void CreateFileAndDirectory(String directory, String filePath)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (!store.DirectoryExists(directory))
            {
                store.CreateDirectory(directory);
            }

            if (!store.FileExists(filePath))
            {
                IsolatedStorageFileStream file = null;
                file = store.CreateFile(filePath);
                // These seed children are not album elements, so album queries skip them, but they
                // do count toward the twenty-child limit in the history add methods.
                XElement rootElement = new XElement("history",
                    new XElement("someAlbum", 1),
                    new XElement("someAlbum", 2));
                rootElement.Save(file);
                file.Close();
            }
        }

        /// <summary>
        /// Matches an album by the tv_id under its first episodes/episode child, so every album
        /// element needs that path; returns false when the file does not exist, since count stays
        /// -1.
        /// </summary>
        public static bool IsAlbumExists(int TvID)
        {
            int count = -1;
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(_historyName))
            {
                IsolatedStorageFileStream file = store.OpenFile(_historyName, FileMode.Open, FileAccess.ReadWrite);


                XElement rootElement = XElement.Load(file);
               
                file.Close();
                var querys = from s in rootElement.Elements("album")
                             where s.Element("episodes").Element("episode").Element("tv_id").Value == TvID.ToString()
                             select s;
                count = querys.Count();
            }
            if (count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches by the album's own album_id child instead of an episode's tv_id.
        /// </summary>
        public static bool IsAlbumExists2(int AlbumID)
        {
            int count = -1;
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(_historyName))
            {
                IsolatedStorageFileStream file = store.OpenFile(_historyName, FileMode.Open, FileAccess.ReadWrite);


                XElement rootElement = XElement.Load(file);
               
                file.Close();
                var querys = from s in rootElement.Elements("album")
                             where s.Element("album_id").Value == AlbumID.ToString()
                             select s;
                count = querys.Count();
            }
            if (count > 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns null when there is no file or no match; SingleOrDefault throws
        /// InvalidOperationException if two albums share that first tv_id.
        /// </summary>
        public static XElement GetAlbumInfo(int TvID)
        {
            XElement albumInfo=null;
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(_historyName))
            {
                IsolatedStorageFileStream file = store.OpenFile(_historyName, FileMode.Open, FileAccess.ReadWrite);


                XElement rootElement = XElement.Load(file);
               
                file.Close();
                var query = from s in rootElement.Elements("album")
                            where s.Element("episodes").Element("episode").Element("tv_id").Value == TvID.ToString()
                            select s;
                albumInfo = query.SingleOrDefault();
            }
            return albumInfo;
        }

        /// <summary>
        /// Unlike GetAlbumInfo, First throws InvalidOperationException when the file exists but no
        /// album has that album_id; null comes back only when the file is missing.
        /// </summary>
        public static XElement GetAlbumInfo2(int AlbumID)
        {
            XElement albumInfo = null;
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(_historyName))
            {
                IsolatedStorageFileStream file = store.OpenFile(_historyName, FileMode.Open, FileAccess.ReadWrite);


                XElement rootElement = XElement.Load(file);
             
                file.Close();
                var query = from s in rootElement.Elements("album")
                            where s.Element("album_id").Value == AlbumID.ToString()
                            select s;
                albumInfo = query.First();
            }
            return albumInfo;
        }
        /// <summary>
        /// Ensures the history file exists, then picks the duplicate key by category. Ids "1", "2"
        /// and "4" dedupe by album_id; every other category dedupes by the first episode's tv_id.
        /// The node must have a category_id child.
        /// </summary>
        public static void HistoryAdd(XElement albumNode)
        {
            CreateFileAndDirectory(_historyDir, _historyName);
            if (albumNode.Element("category_id").Value == "1" || albumNode.Element("category_id").Value == "2" ||albumNode.Element("category_id").Value == "4")
            {
                HistoryAdd(albumNode, _historyName);
            }
            else
            {
                HistoryAdd2(albumNode, _historyName);
            }
        }

        /// <summary>
        /// Removes by tv id, not album id; see the private overload.
        /// </summary>
        public static void HistoryDelete(int tvId)
        {
            HistoryDelete(tvId, _historyName);
        }


        /// <summary>
        /// Deletes the whole file; the next HistoryAdd reseeds it with the two someAlbum children.
        /// </summary>
        public static void HistoryClear()
        {
            HistoryClear(_historyName);
        }

        /// <summary>
        /// Returns null when no history file exists, leaving isHisExist unchanged.
        /// </summary>
        public static XElement GetHistoryDoc()
        {
            return GetHistoryDoc(_historyDir, _historyName);
        }
        #endregion

        #region HistoryPrivate
        private static XElement GetHistoryDoc(String directory, String filePath)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();

            if (store.FileExists(filePath))
            {
                isHisExist = true;
                IsolatedStorageFileStream file = null;
                file = store.OpenFile(filePath, FileMode.Open, FileAccess.ReadWrite);
                XElement rootElement = XElement.Load(file);
              
                file.Close();
                return rootElement;
            }
            return null;
        }
        /// <summary>
        /// Keeps albums most recent first, deduplicated by album_id.
        /// </summary>
        private static void HistoryAdd(XElement albumNode, String filePath)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(filePath))
            {
                IsolatedStorageFileStream file = null;
                file = store.OpenFile(filePath, FileMode.Open, FileAccess.ReadWrite);
                XElement rootElement = XElement.Load(file);
         
                file.Close();

                var select = from item in rootElement.Elements("album")
                             where item.Element("album_id").Value == albumNode.Element("album_id").Value
                             select item;
                if (select.Count() == 0)
                {
                    // For a new album, a root with exactly 20 children loses its last one, the
                    // oldest, before the new node goes in front. For example, 20 children plus one
                    // new album still gives 20, with the new one first. Children of any name are
                    // counted.
                    if (rootElement.Elements().Count() == 20)
                    {
                        rootElement.LastNode.Remove();
                    }
                    rootElement.AddFirst(albumNode);
                    file = new IsolatedStorageFileStream(filePath, FileMode.Create, store);
                    rootElement.Save(file);
                   
                   
                }
               
                else 
                {
                    // A repeat album has every copy with that album_id removed, then the passed
                    // node goes in front. This moves it to the top, replaces its stored content
                    // and never grows the list.
                    rootElement.Elements("album").Where(s => s.Element("album_id").Value == albumNode.Element("album_id").Value).Remove();

                    rootElement.AddFirst(albumNode);
                    file = new IsolatedStorageFileStream(filePath, FileMode.Create, store);
                    rootElement.Save(file);
                }
                // Closes whichever write stream the branch above opened.
                file.Close();
            }
        }
        /// <summary>
        /// Same front insertion and twenty-child cap as HistoryAdd, but duplicates are found by the
        /// tv_id of each album's first episode.
        /// </summary>
        private static void HistoryAdd2(XElement albumNode, String filePath)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(filePath))
            {
                IsolatedStorageFileStream file = null;
                file = store.OpenFile(filePath, FileMode.Open, FileAccess.ReadWrite);
                XElement rootElement = XElement.Load(file);
                file.Close();
                // Looks at the first episode of each album, as the removal below does.
                var query = from item in rootElement.Elements("album").Select(s => s.Element("episodes").Element("episode"))
                            where item.Element("tv_id").Value == albumNode.Element("episodes").Element("episode").Element("tv_id").Value
                            select item;
                if (query.Count() == 0)
                {
                    if (rootElement.Elements().Count() == 20)
                    {
                        rootElement.LastNode.Remove();
                    }
                    rootElement.AddFirst(albumNode);
                    file = new IsolatedStorageFileStream(filePath, FileMode.Create, store);
                    rootElement.Save(file);
                    
                }
               
                else
                {
                    // Removes every album whose first episode tv_id matches before reinserting at
                    // the front, so the album moves to the top.
                    rootElement.Elements("album").Where(s => s.Element("episodes").Element("episode").Element("tv_id").Value == albumNode.Element("episodes").Element("episode").Element("tv_id").Value).Remove(); 

                    rootElement.AddFirst(albumNode);
                    file = new IsolatedStorageFileStream(filePath, FileMode.Create, store);
                    rootElement.Save(file);
                }
                file.Close();
            }
        }

        private static void UpdateHistory(int albumId, XElement element)
        {
            var query = from s in element.Elements("album")
                        where s.Element("album_id").Value == albumId.ToString()
                        select s;
        }

        /// <summary>
        /// Every album whose first episode tv_id equals TvID is removed, and the file is rewritten
        /// even when nothing matched.
        /// </summary>
        private static void HistoryDelete(int TvID, String filePath)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(filePath))
            {
                IsolatedStorageFileStream file = null;
                file = store.OpenFile(filePath, FileMode.Open, FileAccess.ReadWrite);
                XElement rootElement = XElement.Load(file);
                file.Close();
                var query = from s in rootElement.Elements("album")
                            where s.Element("episodes").Element("episode").Element("tv_id").Value == TvID.ToString()
                            select s;
                query.Remove();
                file = new IsolatedStorageFileStream(filePath, FileMode.Create, store);
                rootElement.Save(file);
                file.Close();
            }
        }
        /// <summary>
        /// Does nothing if the file is already gone.
        /// </summary>
        private static void HistoryClear(String filePath)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(filePath))
            {
                store.DeleteFile(filePath);
            }

        }

        #endregion
    }
}
