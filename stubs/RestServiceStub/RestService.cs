// Stand-in for the REST service that the generated clients and the client library call, which is
// not part of this project: an HttpListener on loopback that keeps the XML items sent to it in
// memory under their paths and answers with what it stored. Under /starter it answers in the
// starter site's form (ItemInfo with EditLink and Item) over the same items.
namespace RestServiceStub
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Xml;
    using System.Xml.Linq;

    public class RestService
    {
        private const string StarterPrefix = "/starter";

        private readonly HttpListener listener = new HttpListener();

        private readonly Dictionary<string, XElement> items = new Dictionary<string, XElement>();

        /// <summary>
        /// The paths that were posted to, which list their items even when they hold none.
        /// </summary>
        private readonly HashSet<string> collections = new HashSet<string>();

        private int lastId;

        /// <param name="prefix">The prefix to listen on, such as http://localhost:8080/.</param>
        public RestService(string prefix)
        {
            this.listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8080/";
            new RestService(prefix).Start();
            Console.WriteLine("Listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            this.listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            this.listener.Close();
        }

        private void Serve()
        {
            while (this.listener.IsListening)
            {
                try
                {
                    this.Answer(this.listener.GetContext());
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
                {
                    return;
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            bool starter = path.StartsWith(StarterPrefix + "/", StringComparison.Ordinal);
            path = starter ? path.Substring(StarterPrefix.Length) : path;
            string editBase = context.Request.Url.GetLeftPart(UriPartial.Authority) + StarterPrefix;
            XElement reply = null;
            int status = 200;

            lock (this.items)
            {
                switch (context.Request.HttpMethod)
                {
                    case "POST":
                        this.collections.Add(path);
                        path += "/" + ++this.lastId;
                        reply = this.items[path] = XElement.Load(context.Request.InputStream);
                        status = 201;
                        break;
                    case "PUT":
                        status = this.items.ContainsKey(path) ? 200 : 201;
                        reply = this.items[path] = XElement.Load(context.Request.InputStream);
                        break;
                    case "DELETE":
                        List<string> removed = this.items.Keys.Where(key => key == path || key.StartsWith(path + "/", StringComparison.Ordinal)).ToList();
                        removed.ForEach(key => this.items.Remove(key));
                        status = removed.Count > 0 ? 200 : 404;
                        break;
                    case "GET":
                        var children = this.items.Where(item => item.Key.StartsWith(path + "/", StringComparison.Ordinal) && item.Key.LastIndexOf('/') == path.Length).ToList();

                        if (this.items.TryGetValue(path, out reply))
                        {
                            reply = starter ? ToItemInfo(editBase + path, reply) : reply;
                        }
                        else if (children.Count > 0 || this.collections.Contains(path))
                        {
                            reply = starter
                                ? new XElement("ItemInfoList", children.Select(item => ToItemInfo(editBase + item.Key, item.Value)))
                                : new XElement("List", children.Select(item => WithId(item.Value, item.Key.Substring(path.Length + 1))));
                        }
                        else
                        {
                            status = 404;
                        }

                        break;
                    default:
                        status = 405;
                        break;
                }
            }

            context.Response.StatusCode = status;
            if (reply != null)
            {
                context.Response.ContentType = "application/xml";
                using (XmlWriter writer = XmlWriter.Create(context.Response.OutputStream, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                {
                    reply.WriteTo(writer);
                }
            }

            context.Response.Close();
        }

        private static XElement WithId(XElement item, string id)
        {
            var copy = new XElement(item);
            copy.SetAttributeValue("id", id);
            return copy;
        }

        private static XElement ToItemInfo(string editLink, XElement item)
        {
            return new XElement("ItemInfo", new XElement("EditLink", editLink), new XElement("Item", item.Elements()));
        }
    }
}
