/*
 * Rewrites the service's ItemInfo envelope into the plain XML that the base class deserializes.
 * ItemElement unwraps each ItemInfo: its Item children move under an element named after T, and
 * the last segment of its EditLink becomes an id attribute. The single-item path does this when
 * the root is ItemInfo and passes any other document through unchanged. The list path collects
 * every ItemInfo in the stream and wraps them in an element named T plus "List". The base class
 * reads up to that wrapper's end tag and keys each deserialized item by the id attribute, which
 * its UnknownAttribute handler picks up.
 */
namespace Obmero.Soa.Restclient.Client
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Dummy implementation for StarterSite.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the xml repsentation.
    /// </typeparam>
    public abstract class RestStarterClientBase<T> : RestClientBase<T> where T : class, new()
    {
        public RestStarterClientBase()
        {
        }

        public RestStarterClientBase(string serviceName)
            : base(serviceName)
        {
        }

        public RestStarterClientBase(Uri baseUri)
            : base(baseUri)
        {
        }

        protected override XmlReader TransformResponseContent(Stream response)
        {
            XmlReaderSettings readerSettings = new XmlReaderSettings
            {
                ConformanceLevel = ConformanceLevel.Fragment
            };

            XmlReader streamReader = XmlReader.Create(response, readerSettings);

            // MoveToContent skips any declaration, comments and whitespace, so Name is the root
            // element's name.
            streamReader.MoveToContent();

            if (streamReader.Name == "ItemInfo")
            {
                XElement el = XNode.ReadFrom(streamReader) as XElement;

                var itemInfo = ItemElement.FromXElement(el);
                itemInfo.Element.Add(new XAttribute(XName.Get("id"), itemInfo.Id));

                // The whole element is now in memory. The reader above was created without
                // CloseInput, so the original stream is closed here.
                response.Close();
                Stream modifiedResponse = new MemoryStream();

                // CloseOutput is false so closing the writer leaves the memory stream open to be
                // rewound and read.
                XmlWriterSettings writerSettings = new XmlWriterSettings
                {
                    CloseOutput = false,
                    ConformanceLevel = ConformanceLevel.Fragment
                };

                using (XmlWriter xw = XmlWriter.Create(modifiedResponse, writerSettings))
                {
                    itemInfo.Element.WriteTo(xw);
                    xw.Close();
                }      

                modifiedResponse.Position = 0;

                // CloseInput lets the caller's using block dispose the memory stream along with
                // the returned reader.
                streamReader = XmlReader.Create(
                    modifiedResponse, 
                    new XmlReaderSettings { CloseInput = true, ConformanceLevel = ConformanceLevel.Fragment });
            }

            return streamReader;
        }
        protected override XmlReader TransformResponseContentList(Stream response)
        {
            List<ItemElement> elements = null;

            XmlReaderSettings readerSettings = new XmlReaderSettings
            {
                ConformanceLevel = ConformanceLevel.Fragment
            };

            using (XmlReader reader = XmlReader.Create(response, readerSettings))
            {
                // ToList runs the lazy iterator to its end while the reader is still open.
                elements = (from el in SimpleStreamAxis(reader, "ItemInfo")
                            select ItemElement.FromXElement(el)).ToList();
            }

            elements.ForEach(element => element.Element.Add(new XAttribute(XName.Get("id"), element.Id)));
            response.Close();
            Stream modifiedResponse = new MemoryStream();
            XmlWriterSettings writerSettings = new XmlWriterSettings
            {
                CloseOutput = false,
                ConformanceLevel = ConformanceLevel.Fragment
            };
            using (XmlWriter xw = XmlWriter.Create(modifiedResponse, writerSettings))
            {
                // For a T named Order the wrapper is OrderList. With no ItemInfo elements it stays
                // empty, and the base loop turns that into an empty dictionary. Two items with the
                // same id make the base dictionary's Add throw.
                xw.WriteStartElement(typeof(T).Name + "List");
                elements.ForEach(
                    element =>
                    {
                        element.Element.WriteTo(xw);
                    });
                xw.WriteEndElement();
                xw.Close();
            }

            modifiedResponse.Position = 0;

            return XmlReader.Create(
                 modifiedResponse,
                 new XmlReaderSettings { CloseInput = true, ConformanceLevel = ConformanceLevel.Fragment });
        }

        private class ItemElement
        {
            public string Id
            {
                get;
                set;
            }

            public XElement Element
            {
                get;
                set;
            }

            public static ItemElement FromXElement(XElement el)
            {
                return new ItemElement()
                {
                    Id = new Uri(
                        el.Element(XName.Get("EditLink")).Value).Segments.Last(),
                    Element = new XElement(XName.Get(typeof(T).Name), 
                                el.Element(XName.Get("Item")).Elements())
                };
            }
        }

        private static IEnumerable<XElement> SimpleStreamAxis(XmlReader reader, string matchName)
        {
            reader.MoveToContent();

            bool readDone = false;

            // ReadFrom already leaves the reader on the node after the element, so readDone skips
            // one Read. Calling Read there would step over an ItemInfo that follows directly.
            while (readDone || reader.Read())
            {
                readDone = false;
                if (reader.NodeType == XmlNodeType.Element && reader.Name == matchName)
                {
                    XElement el = XNode.ReadFrom(reader) as XElement;
                    readDone = true;
                    if (el != null)
                    {
                        yield return el;
                    }
                }

            }

            // This line runs only once the loop runs out of nodes, which ToList ensures.
            reader.Close();
        }
    }
}
