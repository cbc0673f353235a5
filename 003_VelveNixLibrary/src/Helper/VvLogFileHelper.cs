/*
 * Keeps failed entries in one XML file in the application's isolated storage, under a root element
 * named after the directory. FailedLogAdd stores "vv" elements and FailedLogAdd1 stores "vv1"
 * elements, each inserted as the root's first child. GetFailedLog and GetFailedLog1 therefore
 * return the most recently added entry of their kind. Every write loads the whole document,
 * changes it in memory, then rewrites the file from scratch. DeleteLog removes the file outright,
 * while DeleteLog1 strips only the "vv1" entries.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Linq;

namespace VelveNix.Library.Helper
{
    public class VvLogFileHelper
    {

        private const string _failedVvLogDir = "failedvv";

        private const string _failedVvLogName = "failedvv/nvvLog.xml";

        private static void CreateFileAndDirectory()
        {
            CreateFileAndDirectory(_failedVvLogDir, _failedVvLogName);
        }

        /// <summary>
        /// Creates the directory and file only when they are missing. A new file holds an empty
        /// root element named after _failedVvLogDir, whatever dir is passed. An existing file is
        /// left untouched.
        /// </summary>
        private static void CreateFileAndDirectory(string dir,string filePath)
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();

            if (!isoStore.DirectoryExists(dir))
            {
                isoStore.CreateDirectory(dir);
            }
            if (!isoStore.FileExists(filePath))
            {
                IsolatedStorageFileStream isoStream = null;
            
                isoStream = isoStore.CreateFile(filePath);
                XElement xe = new XElement(_failedVvLogDir);
                xe.Save(isoStream);
                isoStream.Close();
            }
        }

        /// <summary>
        /// Checks only for the file, not for any entries inside it.
        /// </summary>
        public static bool isLogExist()
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (isoStore.FileExists(_failedVvLogName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the file is missing or holds no "vv" element. Element("vv") takes the
        /// first one in document order, which is the newest because adds use AddFirst.
        /// </summary>
        public static string GetFailedLog()
        {
            string vvlog = null;
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();

            if (isoStore.FileExists(_failedVvLogName))
            {
                XElement xElement;
                using (IsolatedStorageFileStream isoStream = isoStore.OpenFile(_failedVvLogName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
                {
                    xElement = XElement.Load(isoStream);
                }
                var lst = from s in xElement.Elements("vv") select s;
                if (lst.Count() > 0)
                {
                    // Value joins all text inside the element, so an entry added with null or an
                    // empty string reads back as an empty string, not null.
                    vvlog = xElement.Element("vv").Value;
                }
            }
            if (vvlog != null)
            {
                return vvlog;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Works like GetFailedLog, but for "vv1" entries.
        /// </summary>
        public static string GetFailedLog1()
        {
            string vvlog = null;
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();

            if (isoStore.FileExists(_failedVvLogName))
            {
                XElement xElement;
                using (IsolatedStorageFileStream isoStream = isoStore.OpenFile(_failedVvLogName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
                {
                    xElement = XElement.Load(isoStream);
                }
                var lst = from s in xElement.Elements("vv1") select s;
                if (lst.Count() > 0)
                {
                    vvlog = xElement.Element("vv1").Value;
                }
            }
            if (vvlog != null)
            {
                return vvlog;
            }
            else
            {
                return null;
            }
        }

        public static void FailedLogAdd(string vvlog)
        {
            // The file and directory are always ensured first, so the FileExists check in the
            // overload below passes for the default path.
            CreateFileAndDirectory(_failedVvLogDir, _failedVvLogName);
            FailedLogAdd(vvlog, _failedVvLogName);
        }

        /// <summary>
        /// If filePath does not exist, the call does nothing. Only the parameterless overload
        /// creates the file.
        /// </summary>
        public static void FailedLogAdd(string vvlog, string filePath)
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (isoStore.FileExists(filePath))
            {
                IsolatedStorageFileStream isoStream = null;

                XElement xe;
                using (isoStream = isoStore.OpenFile(filePath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
                {
                    xe = XElement.Load(isoStream);
                }
                // Newest first: adding "a" and then "b" gives <vv>b</vv><vv>a</vv>, so
                // GetFailedLog returns "b".
                xe.AddFirst(new XElement("vv", vvlog));

                // The read stream is already closed by the using block. FileMode.Create truncates
                // the file, so the saved document replaces the old contents completely rather than
                // being appended.
                isoStream = new IsolatedStorageFileStream(filePath, System.IO.FileMode.Create, isoStore);
                xe.Save(isoStream);
                isoStream.Close();
            }
        }

        public static void FailedLogAdd1(string vvlog)
        {
            // isLogExist checks only the file, so the directory is ensured only when the file is
            // missing.
            if (!isLogExist())
            {
                CreateFileAndDirectory(_failedVvLogDir, _failedVvLogName);
            }
            FailedLogAdd1(vvlog, _failedVvLogName);
        }

        public static void FailedLogAdd1(string vvlog, string filePath)
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();
            if (isoStore.FileExists(filePath))
            {
                IsolatedStorageFileStream isoStream = null;

                XElement xe;
                using (isoStream = isoStore.OpenFile(filePath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
                {
                    xe = XElement.Load(isoStream);
                }
                xe.AddFirst(new XElement("vv1", vvlog));

                isoStream = new IsolatedStorageFileStream(filePath, System.IO.FileMode.Create, isoStore);
                xe.Save(isoStream);
                isoStream.Close();
            }
        }

        /// <summary>
        /// Deletes the whole file, so both "vv" and "vv1" entries are lost. The directory stays.
        /// </summary>
        public static void DeleteLog()
        {
            DeleteLog(_failedVvLogName);
        }

        private static void DeleteLog(string filePath)
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();

            if (isoStore.FileExists(filePath))
            {
                isoStore.DeleteFile(filePath);
            }
        }

        public static void DeleteLog1()
        {
            DeleteLog1(_failedVvLogName);
        }

        /// <summary>
        /// Removes every "vv1" element but keeps the "vv" entries. The file is rewritten only when
        /// at least one "vv1" element was found.
        /// </summary>
        private static void DeleteLog1(string filePath)
        {
            IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication();

            if (isoStore.FileExists(filePath))
            {
                IsolatedStorageFileStream isoStream = null;
                XElement xElement;
                using (isoStream = isoStore.OpenFile(_failedVvLogName, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite))
                {
                    xElement = XElement.Load(isoStream);
                }
                var lst = from s in xElement.Elements("vv1") select s;
                if (lst.Count() > 0)
                {
                    // Remove on the query deletes each matched element from its parent in the
                    // loaded document. The in-memory document then no longer contains any "vv1"
                    // entries.
                    lst.Remove();
                    isoStream = new IsolatedStorageFileStream(filePath, System.IO.FileMode.Create, isoStore);
                    xElement.Save(isoStream);
                    isoStream.Close();
                }
            }
        }
    }
}
