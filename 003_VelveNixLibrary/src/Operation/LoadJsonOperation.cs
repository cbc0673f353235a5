/*
 * Downloads a resource with WebClient and passes the outcome to a caller-supplied callback as an
 * OperationArgs. Only the Load overload taking Action<OperationArgs> does anything; the other
 * interface members throw NotSupportedException.
 */
using System;
using System.Net;

namespace VelveNix.Library.Operation
{
    public interface ILoadOperation
    {
        Exception LoadException { get; }
        DataEntity LoadEntity { get; }
        void Load(Uri loadUrl, Action<OperationArgs> complete);
        void Load(Uri loadUrl, Action<ILoadOperation> complete);
    }

    public class LoadJsonOperation : ILoadOperation
    {
        /// <summary>
        /// Overwritten by each Load, so if two loads overlap on one instance, both completions call
        /// the latest callback.
        /// </summary>
        private Action<OperationArgs> _loadComplete;
        /// <summary>
        /// Created on the first completion and reused, so every completion on one instance passes
        /// the same object with its fields replaced.
        /// </summary>
        private OperationArgs _args;

        public void Load(Uri loadUrl, Action<OperationArgs> complete)
        {
            // Each call uses a new WebClient, whose completion handler runs this instance's
            // client_OpenReadCompleted.
            WebClient wc = new WebClient();
            wc.OpenReadCompleted += new OpenReadCompletedEventHandler(client_OpenReadCompleted);
            _loadComplete = complete;
            wc.OpenReadAsync(loadUrl);
        }

        void client_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (_args == null)
            {
                _args = new OperationArgs();
            }

            // On error Response is not cleared, so it may still hold an earlier load's stream;
            // HasError tells the cases apart.
            if (e.Error != null)
            {
                _args.HasError = true;
                _args.Exception = e.Error;
            }
            else
            {
                _args.HasError = false;
                _args.Exception = null;
                _args.Response = e.Result;
            }
            _loadComplete(_args);
        }

        public Exception LoadException
        {
            get { throw new NotSupportedException(); }
        }

        public DataEntity LoadEntity
        {
            get { throw new NotSupportedException(); }
        }
        public void Load(Uri loadUrl, Action<ILoadOperation> complete)
        {
            throw new NotSupportedException();
        }
    }

    
}
