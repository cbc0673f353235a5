/*
 * Carries a load result. LoadInfoOperation fills only InitInfo, which holds the response text.
 */
using System;
using System.Xml.Linq;

namespace VelveNix.Library.Operation
{
    public class DataEntity
    {
        public XDocument XDoc { get; set; }

        public string InitInfo { get; set; }

        public string Response { get; set; }

        public Exception Exception { get; set; }
    }
}
