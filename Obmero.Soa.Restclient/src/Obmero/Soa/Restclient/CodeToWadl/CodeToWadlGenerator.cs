namespace Obmero.Soa.Restclient.CodeToWadl
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    using Obmero.Soa.Restclient.Serializing;
    using Sun.Wadl;

    /// <summary>
    /// Generates a WADL file, and the XSD files it includes, out of the service contracts of an
    /// assembly.
    /// </summary>
    public class CodeToWadlGenerator
    {
        private const string MediaType = "application/xml";

        private readonly List<resource> resources = new List<resource>();

        private readonly Dictionary<Type, representation> representations = new Dictionary<Type, representation>();

        private readonly List<include> includes = new List<include>();

        private string outPath;

        /// <summary>
        /// Writes assembly name.wadl into outPath, with a resource for each UriTemplate path of
        /// the [WebGet] and [WebInvoke] operations of each [ServiceContract] type, and an XSD file
        /// for each type that such an operation takes as body or returns.
        /// </summary>
        /// <param name="assembly">The assembly holding the service contracts.</param>
        /// <param name="outPath">The output folder; the current one when empty.</param>
        public void CreateServiceDescription(Assembly assembly, string outPath)
        {
            this.outPath = outPath;

            foreach (Type type in assembly.GetTypes().Where(type => type.IsDefined(typeof(ServiceContractAttribute), false)))
            {
                foreach (MethodInfo operation in type.GetMethods())
                {
                    var get = (WebGetAttribute)Attribute.GetCustomAttribute(operation, typeof(WebGetAttribute));
                    var invoke = (WebInvokeAttribute)Attribute.GetCustomAttribute(operation, typeof(WebInvokeAttribute));

                    if (get != null || invoke != null)
                    {
                        this.AddMethod(
                            operation,
                            (get != null ? get.UriTemplate : invoke.UriTemplate) ?? operation.Name,
                            get != null ? "GET" : invoke.Method ?? "POST");
                    }
                }
            }

            if (this.resources.Count == 0)
            {
                throw new InvalidOperationException("The assembly " + assembly.GetName().Name + " holds no service contract with WebGet or WebInvoke operations.");
            }

            var application = new application
            {
                grammars = new grammars { include = this.includes.ToArray() },
                resources = new[] { new resources { @base = "http://localhost/", resource = this.resources.ToArray() } }
            };

            using (var writer = new StreamWriter(this.GetOutputFile(assembly.GetName().Name + ".wadl")))
            {
                new XmlSerializer(typeof(application)).Serialize(writer, application);
            }
        }

        private string GetOutputFile(string fileName)
        {
            if (!string.IsNullOrEmpty(this.outPath))
            {
                Directory.CreateDirectory(this.outPath);
            }

            return Path.Combine(this.outPath ?? string.Empty, fileName);
        }

        /// <summary>
        /// Adds the method of an operation to the resource of its path, which is made on first use
        /// with a template param for each {name} in the path.
        /// </summary>
        private void AddMethod(MethodInfo operation, string uriTemplate, string verb)
        {
            string path = uriTemplate.Split('?')[0].Trim('/');
            resource resource = this.resources.FirstOrDefault(known => known.path == path);

            if (resource == null)
            {
                resource = new resource
                {
                    path = path,
                    param = (from Match match in Regex.Matches(path, @"\{([^}/]+)\}")
                             select new param { name = match.Groups[1].Value, style = ParamStyle.template, styleSpecified = true }).ToArray()
                };
                this.resources.Add(resource);
            }

            var method = new method { name = verb, id = operation.Name };

            // A parameter that no {name} of the template binds is the request body.
            ParameterInfo body = operation.GetParameters().FirstOrDefault(
                parameter => uriTemplate.IndexOf("{" + parameter.Name + "}", StringComparison.OrdinalIgnoreCase) < 0);

            if (body != null)
            {
                method.request = new request { representation = new[] { this.GetRepresentation(body.ParameterType) } };
            }

            if (operation.ReturnType != typeof(void))
            {
                method.response = new[] { new response { representation = new[] { this.GetRepresentation(operation.ReturnType) } } };
            }

            resource.Items = (resource.Items ?? new object[0]).Concat(new object[] { method }).ToArray();
        }

        /// <summary>
        /// Gets the representation of a type by its XML root name; the first time, its schema is
        /// written beside the WADL and included in the grammars.
        /// </summary>
        private representation GetRepresentation(Type type)
        {
            representation representation;

            if (!this.representations.TryGetValue(type, out representation))
            {
                XmlTypeMapping mapping = new XmlReflectionImporter().ImportTypeMapping(type);
                representation = new representation { mediaType = MediaType, element = new XmlQualifiedName(mapping.ElementName, mapping.Namespace) };
                this.representations.Add(type, representation);

                int index = 0;
                foreach (XmlSchema schema in SchemaSerializer.WriteSchemaFromType(type))
                {
                    string fileName = type.FullName + (index == 0 ? string.Empty : index.ToString()) + ".xsd";
                    index++;

                    using (var writer = new StreamWriter(this.GetOutputFile(fileName)))
                    {
                        schema.Write(writer);
                    }

                    this.includes.Add(new include { href = fileName });
                }
            }

            return representation;
        }
    }
}
