/*
 * Downloads a URI with WebClient and converts the response stream to a string in
 * DataEntity.InitInfo. The caller's callback then receives this operation so it can read
 * LoadEntity or LoadException.
 */
using System;
using System.Net;
using VelveNix.Library.Helper;

namespace VelveNix.Library.Operation
{
    public class LoadInfoOperation : ILoadOperation
    {

        private Action<ILoadOperation> _loadComplete;
        private Exception _loadException;
        private DataEntity _loadEntity;


        public Exception LoadException
        {
            get { return _loadException; }
        }

        public DataEntity LoadEntity
        {
            get { return _loadEntity; }
        }

        /// <summary>
        /// The callback is stored in a field, so a second Load started before the first completes
        /// replaces it.
        /// </summary>
        public void Load(Uri loadUrl, Action<ILoadOperation> complete)
        {
            WebClient wc = new WebClient();
            wc.OpenReadCompleted += new OpenReadCompletedEventHandler(client_OpenReadCompleted);
            _loadComplete = complete;
            wc.OpenReadAsync(loadUrl);
        }

        /// <summary>
        /// complete is invoked once, on success and on failure, with the failure while reading the
        /// stream as LoadException.
        /// </summary>
        private void client_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    _loadException = e.Error;
                }
                else
                {
                    _loadEntity = new DataEntity();
                    _loadEntity.InitInfo = Utility.StreamToString(e.Result);
                }
            }
            catch (Exception ex)
            {
                _loadException = ex;
            }
            _loadComplete.Invoke(this);
        }

        public void Load(Uri loadUrl, Action<OperationArgs> complete)
        {
            // This overload always throws, so callers must use the Action<ILoadOperation>
            // overload.
            throw new NotSupportedException();
        }
    }
}
