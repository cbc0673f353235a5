/*
 * Keeps one XML document in the application's isolated storage at a fixed path and reads it back.
 * SaveIface5Data makes sure the directory exists, then writes the file and replaces any earlier
 * copy. LoadIface5Data returns the parsed document, or null when nothing has been saved yet, so
 * callers must check for null.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Linq;

namespace VelveNix.DataService
{
    public class SaveData
    {
        //Store data in a Data directory
        private const string DataDir = "VedioInfoemation";
        /// <summary>
        /// The file sits inside DataDir, so CreateFile can only succeed once that directory exists;
        /// that is why saving checks for the directory first.
        /// </summary>
        private const string DataFileName = "VedioInfoemation/Vedio.xml";

        public static void SaveIface5Data(XDocument doc)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                //ensure the data directory exists
                if (!store.DirectoryExists(DataDir))
                {
                    store.CreateDirectory(DataDir);
                }

                //save the Data
                using (IsolatedStorageFileStream fs = store.CreateFile(DataFileName))
                {
                    doc.Save(fs);
                }
            }
        }

        public static XDocument LoadIface5Data()
        {
            XDocument doc;
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(DataFileName))
                {
                    using (IsolatedStorageFileStream fs = store.OpenFile(DataFileName, FileMode.Open, FileAccess.ReadWrite))
                    {
                        doc = XDocument.Load(fs);
                    }
                }
                else
                {
                    // A missing file is reported as null rather than an empty document.
                    doc = null;
                }
            }
            return doc;
        }
    }
}
