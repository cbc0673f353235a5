/*
 * Fetches an XML document from a URI with WebClient, parses it into XDoc and reports back through
 * the callback passed to Load, once per call. The callback checks LoadException: when it is set,
 * XDoc was not loaded by this call.
 */
using System.Net;
using System.IO;
using System;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace VelveNix.Library.Operation
{
    public class LoadOperation
    {
        private Action<LoadOperation> _loadComplete;
        public XDocument XDoc { get; private set; }
        private Exception _loadException;
        public Exception LoadException
        {
            get { return _loadException; }
        }
        private void client_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                // A transport error is stored and parsing is skipped; parse failures from
                // XDocument.Load land in the catch below.
                if (e.Error != null) _loadException = e.Error;
                else
                {
                    using (Stream stream = e.Result)
                    using (var xmlReader = System.Xml.XmlReader.Create(stream))
                    {
                        XDoc = XDocument.Load(xmlReader);
                    }
                }
            }
            catch (Exception ex)
            {
                _loadException = ex;
            }
            // The callback runs once, after the try block, so an exception it throws is not caught here.
            _loadComplete(this);
        }
        public void Load(Uri XmlUri, Action<LoadOperation> complete)
        {
            try
            {
                var client = new WebClient();
                client.OpenReadCompleted+=new OpenReadCompletedEventHandler(client_OpenReadCompleted);
                // Stored before the request starts, so the completion handler always finds a
                // callback.
                _loadComplete = complete;
                client.OpenReadAsync(XmlUri);
            }
            catch (Exception ex)
            {
                _loadException = ex;
                // If setting up the request throws, the callback runs synchronously, before Load
                // returns.
                complete(this);
            }
        }
    }
}
