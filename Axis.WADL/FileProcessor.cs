using System.Linq;
using System.Xml.Linq;

namespace Axis.WADL
{
    class FileProcessor
    {
        public FileProcessor(string fileName)
        {
            // Loads and parses the whole file here, so a missing file or malformed XML throws from
            // the constructor.
            XDocument document = XDocument.Load(fileName);

            // The query is deferred, and a missing types, resources or operation child would throw
            // at Value once enumerated.
            var applications = from application in document.Descendants("application")
                    select new
                    {
                        types = application.Element("types").Value,
                        resources = application.Element("resources").Value,
                        operation = application.Element("operation").Value
                    };
        }
    }
}
