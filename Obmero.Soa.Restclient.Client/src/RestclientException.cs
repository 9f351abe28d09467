/*
 * Carries the HTTP method, status code and resource type of a RestClientBase request whose
 * response status was not accepted. The request methods fill these through object initializers,
 * and ToString puts them before the standard exception text.
 */
namespace Obmero.Soa.Restclient.Client
{
    using System;
    using System.Runtime.Serialization;
    using System.Net;
    using System.Globalization;

    [global::System.Serializable]
    internal sealed class RestclientException : Exception
    {
        public RestclientException() { }

        public RestclientException(string message) : base(message) { }

        public RestclientException(string message, Exception inner) : base(message, inner) { }

        private RestclientException(SerializationInfo info, StreamingContext context):base(info, context) { }

        public string RequestMethod
        {
            get;
            set;
        }

        public HttpStatusCode StatusCode
        {
            get;
            set;
        }

        public Type ResourceType
        {
            get;
            set;
        }

        public override string ToString()
        {
            string result = String.Format(CultureInfo.InvariantCulture, 
                "For resource type {0}, method: {1}, status: {2}", 
                this.ResourceType, 
                this.RequestMethod, 
                this.StatusCode);

            // No separator is added, so the base text starts right after the status name.
            return result + base.ToString();
        }
    }
}
