/*
 * Marker exception that App throws at launch to end the app.
 */
using System;

namespace VelveNix
{
    public class QuitException : Exception
    {
        public QuitException()
        {
        }
    }
}
