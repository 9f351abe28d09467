namespace Obmero.Soa.Restclient.Client
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Clientside rest client base class.
    /// </summary>
    /// <typeparam name="T">
    /// The resource type to be marshalled.
    /// </typeparam>
    public abstract class RestClientBase<T> where T : class, new()
    {
        /// <summary>
        /// For multiple requests deserialization.
        /// </summary>
        private string itemId;

        /// <summary>
        /// Base address of the resource collection; item requests append "/" and the id to it.
        /// </summary>
        private Uri baseUri;

        public RestClientBase()
        {
        }

        /// <summary>
        /// Takes the address of the client endpoint named serviceName in
        /// system.serviceModel/client. Exactly one endpoint must carry that name; zero or several
        /// throw ConfigurationErrorsException.
        /// </summary>
        public RestClientBase(string serviceName)
        {
            var config = System.Configuration.ConfigurationManager.GetSection("system.serviceModel/client") 
                as System.ServiceModel.Configuration.ClientSection;

            var endpoints = from endpoint in config.Endpoints.Cast<System.ServiceModel.Configuration.ChannelEndpointElement>()
                            where endpoint.Name == serviceName
                            select endpoint;

            switch (endpoints.Count())
            {
                case 0:
                    throw new System.Configuration.ConfigurationErrorsException("No service named " + serviceName + " found.");
                case 1:
                    this.baseUri = endpoints.First().Address;
                    break;
                default:
                    throw new System.Configuration.ConfigurationErrorsException("No unique service named " + serviceName + " found.");
            }
        }

        public RestClientBase(Uri baseUri)
        {
            this.baseUri = baseUri;
        }

        /// <summary>
        /// Transforms the resource response into an XElement. By default the method does just
        /// return a XmlReader.
        /// </summary>
        /// <param name="response">
        /// The Resource response.
        /// </param>
        /// <returns>
        /// An XmlReader.
        /// </returns>
        protected virtual XmlReader TransformResponseContent(Stream response)
        {
            // A null XmlResolver keeps the reader from fetching DTDs or entities that the response
            // refers to by URI.
            return new XmlTextReader(response) { XmlResolver = null };
        }

        /// <summary>
        /// Transforms the resource response from a list response into an XElement. By default the method does just
        /// return a XmlReader.
        /// </summary>
        /// <param name="response">
        /// The Resource response.
        /// </param>
        /// <returns>
        /// An XmlReader.
        /// </returns>
        protected virtual XmlReader TransformResponseContentList(Stream response)
        {
            return new XmlTextReader(response) { XmlResolver = null };
        }

        /// <summary>
        /// Implements the one time POST resource request protocol for one item reading. May
        /// be overriden to modifiy the base protocol steps. A StatusCode = 200 is expected.
        /// A StatusCode = 201 is also appropriate for newly created resources.
        /// </summary>
        /// <param name="newItem">
        /// The new item content to post.
        /// </param>
        /// <returns>
        /// On success, the item posted is expected, at least it's final item id.
        /// </returns>
        protected virtual T OnAddItem(T newItem)
        {
            WebRequest request = CreateRequest("POST");
            ProcessPutContent(request, newItem);
            // GetResponse itself throws WebException for 4xx and 5xx replies, so the check below
            // only rejects other codes, such as 204 No Content.
            T item;

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                {
                    item = ProcessResponseContent(response);
                }
                else
                {
                    throw new RestclientException("Request could not be finished for resource.")
                    {
                        RequestMethod = "POST",
                        StatusCode = response.StatusCode,
                        ResourceType = typeof(T)
                    };
                }
            }

            return item;
        }

        /// <summary>
        /// Implements the one time DELETE resource request for all items. May be overriden to modifiy the base
        /// protocol steps. A Http Status Code of 200 is expected.
        /// </summary>
        protected virtual void OnDeleteItem()
        {
            // A null id addresses the base URI itself, so this deletes through the collection
            // address.
            OnDeleteItem(null);
        }

        /// <summary>
        /// Implements the one time DELETE resource request for one item. May be overriden to modifiy the base
        /// protocol steps. A Http Status Code of 200 is expected.
        /// </summary>
        /// <param name="id">
        /// The selected resource key.
        /// </param>
        protected virtual void OnDeleteItem(string id)
        {
            WebRequest request = CreateRequest("DELETE", id);

            // Only 200 counts as success here; a 202 or 204 reply raises RestclientException.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                ////regardless there must be a 200 Ok 
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new RestclientException("Request could not be finished for resource.")
                    {
                        RequestMethod = "DELETE",
                        StatusCode = response.StatusCode,
                        ResourceType = typeof(T)
                    };
                }
            }
        }

        /// <summary>
        /// Implements the one time GET resource request for one item. May be overriden to modifiy the
        /// base protocol steps. 
        /// </summary>
        /// <returns>
        /// On success, a resource content is expected.
        /// </returns>
        protected virtual T OnGetItem()
        {
            // Sends GET to the base address and deserializes the reply as a single T.
            return OnGetItem(null);
        }

        /// <summary>
        /// Implements the one time GET resource request for one item. May be overriden to modifiy the
        /// base protocol steps. 
        /// </summary>
        /// <param name="id">
        /// The selected resource key.
        /// </param>
        /// <returns>
        /// On success, a resource content is expected.
        /// </returns>
        protected virtual T OnGetItem(string id)
        {
            WebRequest request = CreateRequest("GET", id);

            T item;

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    item = ProcessResponseContent(response);
                }
                else
                {
                    throw new RestclientException("Request could not be finished for resource.")
                    {
                        RequestMethod = "GET",
                        StatusCode = response.StatusCode,
                        ResourceType = typeof(T)
                    };
                }
            }

            return item;
        }

        /// <summary>
        /// Implements the one time GET resource request for all items. May be overriden to modifiy the
        /// base protocol steps. 
        /// </summary>
        /// <returns>
        /// On success, a list of the requested resource is expected.
        /// </returns>
        protected virtual System.Collections.Generic.IDictionary<string, T> OnGetItems()
        {
            WebRequest request = CreateRequest("GET");

            System.Collections.Generic.IDictionary<string, T> items;

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    items = ProcessResponseContentList(response);
                }
                else
                {
                    throw new RestclientException("Request could not be finished for resource.")
                    {
                        RequestMethod = "GET",
                        StatusCode = response.StatusCode,
                        ResourceType = typeof(T)
                    };
                }
            }

            return items;
        }

        /// <summary>
        /// Implements the one time PUT resource request for all items. May be overriden to modifiy the
        /// base protocol steps. A StatusCode = 200 is expected.
        /// A StatusCode = 201 is also appropriate for newly created resources.
        /// </summary>
        /// <param name="newItem">
        /// The resource content to modify.
        /// </param>
        /// <returns>
        /// On success, the updated/inserted resource is expected.
        /// </returns>
        protected virtual T OnUpdateItem(T newItem)
        {
            // Sends PUT to the base address itself, with no id segment.
            return OnUpdateItem(null, newItem);
        }

        /// <summary>
        /// Implements the one time PUT resource request for one item. May be overriden to modifiy the
        /// base protocol steps. A StatusCode = 200 is expected.
        /// A StatusCode = 201 is also appropriate for newly created resources.
        /// </summary>
        /// <param name="id">
        /// The key of the resource to modify.
        /// </param>
        /// <param name="newItem">
        /// The resource content to modify.
        /// </param>
        /// <returns>
        /// On success, the updated/inserted resource is expected.
        /// </returns>
        protected virtual T OnUpdateItem(string id, T newItem)
        {
            WebRequest request = CreateRequest("PUT", id);

            ProcessPutContent(request, newItem);

            T item;

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                {
                    item = ProcessResponseContent(response);
                }
                else
                {
                    throw new RestclientException("Request could not be finished for resource.")
                    {
                        RequestMethod = "PUT",
                        StatusCode = response.StatusCode,
                        ResourceType = typeof(T)
                    };
                }
            }

            return item;
        }

        private WebRequest CreateRequest(string method, string id)
        {
            string idSegment = string.IsNullOrEmpty(id) ? string.Empty : "/" + id;

            WebRequest request = WebRequest.Create(this.baseUri + idSegment);
            request.Method = method;
            // The XML content type is set for every method, GET and DELETE included.
            request.ContentType = "application/xml";
            return request;
        }

        private WebRequest CreateRequest(string method)
        {
            return CreateRequest(method, null);
        }

        private T ProcessResponseContent(HttpWebResponse response)
        {
            T item;

            using (Stream stream = response.GetResponseStream())
            {
                // The reader is disposed before the stream. An override may return a reader over a
                // different stream, so both must be released.
                using (XmlReader transformResponse = TransformResponseContent(stream))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    item = (T)serializer.Deserialize(transformResponse);
                }
            }

            return item;
        }

        private System.Collections.Generic.IDictionary<string, T> ProcessResponseContentList(HttpWebResponse response)
        {
            System.Collections.Generic.Dictionary<string, T> items = new System.Collections.Generic.Dictionary<string,T>();

            using (Stream stream = response.GetResponseStream())
            {
                using (XmlReader transformResponse = TransformResponseContentList(stream))
                {
                    // The root element's name marks the wrapper, and the loop stops at its
                    // matching end tag. An empty wrapper written as <OrderList></OrderList> stops
                    // at once. <OrderList/> makes Read return false. Both give an empty
                    // dictionary. MoveToContent skips the whitespace of an indented list.
                    transformResponse.MoveToContent();
                    string name = transformResponse.Name;

                    if (transformResponse.Read())
                    {
                        bool isDone = transformResponse.MoveToContent() == XmlNodeType.EndElement 
                            && name == transformResponse.Name;

                        XmlSerializer serializer = new XmlSerializer(typeof(T));
                        // The id attribute is not a member of T. XmlSerializer therefore reports
                        // it through UnknownAttribute, which stores it in itemId before
                        // Deserialize returns.
                        serializer.UnknownAttribute += this.ResponseContentList_UnknownAttribute;

                        while (!isDone)
                        {
                            // Deserialize consumes one whole item element and leaves the reader on
                            // the node after it, whitespace included.
                            T item = (T)serializer.Deserialize(transformResponse);
                            // Each item needs its own id attribute. Without one, itemId still
                            // holds the previous id or null, and Add throws ArgumentException or
                            // ArgumentNullException. Duplicate ids also throw.
                            items.Add(itemId, item);
                            isDone = transformResponse.MoveToContent() == XmlNodeType.EndElement 
                                && name == transformResponse.Name;
                        }

                        // Cleared so that a later list does not start with the last id of this
                        // one.
                        this.itemId = null;
                    }
                }
            }

            return items;
        }

        void ResponseContentList_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
            // Matches id in any letter case, e.g. ID or Id. The comparison uses the qualified
            // name, so a prefixed attribute does not match.
            if (e.Attr.Name.ToUpperInvariant() == "ID")
            {
                this.itemId = e.Attr.Value;
            }
        }

        /// <summary>
        /// Serializes into memory first, so a serialization failure throws before the request
        /// stream is opened.
        /// </summary>
        private static void ProcessPutContent(WebRequest request, T newItem)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (MemoryStream sendStream = new MemoryStream())
            {
                serializer.Serialize(sendStream, newItem);

                Stream httpRequest = request.GetRequestStream();
                sendStream.WriteTo(httpRequest);
                // Closing the request stream completes the body; GetResponse is called only after
                // this.
                httpRequest.Close();
            }
        }
    }
}
