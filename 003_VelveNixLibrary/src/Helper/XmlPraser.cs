/*
 * Holds either a local XML file path or a remote URI. The URI constructor immediately starts an
 * asynchronous load through its own LoadOperation and passes the caller's callback straight
 * through.
 */
using System;
using VelveNix.Library.Operation;

namespace VelveNix.Library.Helper
{
    public class XmlPraser
    {
        public  Uri XmlUri { get; private set; }

        public string XmlFilePath { get; private set; }

        private LoadOperation load = new LoadOperation();

        private XmlPraser()
        {
        }

        /// <summary>
        /// Null or empty paths throw NullReferenceException. The file is not opened here.
        /// </summary>
        public XmlPraser(string xmlFilePath)
        {
            if(string.IsNullOrEmpty(xmlFilePath))
            {
                throw new NullReferenceException("文件路径不允许为空！");
            }
            this.XmlFilePath = xmlFilePath;
        }

        public XmlPraser(Uri xmlUri, Action<LoadOperation> complete)
        {
            if (xmlUri == null)
            {
                throw new NullReferenceException("数据地址不允许为空！");
            }
            this.XmlUri = xmlUri;
            // Loading starts inside the constructor, so the callback can fire once construction
            // has finished.
            this.load.Load(this.XmlUri, complete);
        }
    }
}
