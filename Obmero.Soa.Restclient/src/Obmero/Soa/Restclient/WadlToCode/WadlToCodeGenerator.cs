/*
 * Reads a WADL file once into the XmlSerializer object graph of Sun.Wadl and turns it into CodeDom
 * trees or config XML, recomputing everything from that graph on each public call. GetOperations
 * flattens nested resources into Operation records that carry the joined path. GetClients groups
 * those records by collection path and the element name of their representations.
 * CreateServiceContract makes one interface method per record, CreateServiceClient makes one
 * RestClientBase subclass per GetClients entry, and CreateDefaultConfigFile writes one endpoint
 * per entry. The endpoint name equals the client class name, and each client's default constructor
 * passes that name, so the config and the clients must come from the same WADL.
 */
namespace Obmero.Soa.Restclient.WadlToCode
{
    using System;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    using Obmero.Soa.Restclient.Serializing;
    using Sun.Wadl;

    /// <summary>
    /// Generates resource classes, a service contract, service clients and a default config file
    /// out of a WADL file.
    /// </summary>
    public class WadlToCodeGenerator
    {
        /// <summary>
        /// Matches a {name} variable of a path and captures its name.
        /// </summary>
        private static readonly Regex TemplatePattern = new Regex(@"\{([^}/]+)\}");

        /// <summary>
        /// Besides naming the outputs and the contract, this path is the base against which the
        /// hrefs of grammar includes are resolved.
        /// </summary>
        private readonly string inputFilename;

        private readonly string ns;

        /// <summary>
        /// Deserialized once in the constructor and only read afterwards; every generator method
        /// walks it again.
        /// </summary>
        private readonly application wadl;

        /// <summary>
        /// Reads the WADL file.
        /// </summary>
        /// <param name="inputFilename">The WADL file.</param>
        /// <param name="ns">The namespace of the generated code.</param>
        public WadlToCodeGenerator(string inputFilename, string ns)
        {
            this.inputFilename = inputFilename;
            this.ns = ns;

            // The file is read eagerly, so a missing file or XML that does not fit the WADL
            // classes throws here and not on a later call.
            using (Stream stream = File.OpenRead(inputFilename))
            {
                this.wadl = (application)new XmlSerializer(typeof(application)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Gets the name of the service contract interface, made from the WADL file name.
        /// </summary>
        private string ContractName
        {
            get
            {
                // Example: for shop.wadl, MakePascal turns "shop" into "Shop", giving
                // "IShopService"; the config file's contract attribute uses the same name.
                return "I" + CodeIdentifier.MakePascal(Path.GetFileNameWithoutExtension(this.inputFilename)) + "Service";
            }
        }

        /// <summary>
        /// Writes the code of one kind of file as WADL name.file type.extension into outPath.
        /// </summary>
        /// <param name="fileType">The kind of code to generate.</param>
        /// <param name="outPath">The output folder; the current one when empty.</param>
        /// <param name="language">The CodeDom language name, such as CS or VB.</param>
        public void GetGeneratedCodeAsFile(GeneratedFileType fileType, string outPath, string language)
        {
            // CreateProvider throws when no provider is configured for the language name, before
            // any file is written.
            CodeDomProvider provider = CodeDomProvider.CreateProvider(language);
            var codeNamespace = new CodeNamespace(this.ns);

            switch (fileType)
            {
                case GeneratedFileType.ResourceClass:
                    // The namespace made above is replaced, because CreateResourceClasses builds
                    // its own namespace under the same name.
                    codeNamespace = this.CreateResourceClasses();
                    break;
                case GeneratedFileType.ServiceContract:
                    codeNamespace.Types.Add(this.CreateServiceContract());
                    break;
                case GeneratedFileType.ServiceClient:
                    codeNamespace.Types.AddRange(this.GetClients().Select(this.CreateServiceClient).ToArray());
                    break;
            }

            var unit = new CodeCompileUnit();
            unit.Namespaces.Add(codeNamespace);
            // Example: shop.wadl, ServiceClient and the C# provider give "shop.ServiceClient.cs";
            // the enum member's name goes into the file name.
            string fileName = Path.GetFileNameWithoutExtension(this.inputFilename) + "." + fileType + "." + provider.FileExtension;

            using (var writer = new StreamWriter(GetOutputFile(outPath, fileName)))
            {
                provider.GenerateCodeFromCompileUnit(unit, writer, new CodeGeneratorOptions());
            }
        }

        /// <summary>
        /// Writes App.config into outPath, with a client endpoint for each generated service client.
        /// </summary>
        /// <param name="outPath">The output folder; the current one when empty.</param>
        public void CreateDefaultConfigFile(string outPath)
        {
            var endpoints = new XElement(
                "client",
                from client in this.GetClients()
                select new XElement(
                    "endpoint",
                    new XAttribute("name", GetClientName(client.Key)),
                    new XAttribute("address", JoinPath(client.Value.BaseAddress, client.Value.Path)),
                    new XAttribute("binding", "webHttpBinding"),
                    new XAttribute("contract", this.ns + "." + this.ContractName)));

            // Save overwrites an App.config already in the folder.
            new XDocument(new XElement("configuration", new XElement("system.serviceModel", endpoints)))
                .Save(GetOutputFile(outPath, "App.config"));
        }

        private static string GetOutputFile(string outPath, string fileName)
        {
            // A null or empty folder creates nothing and leaves a bare file name, resolved against
            // the current directory.
            if (!string.IsNullOrEmpty(outPath))
            {
                Directory.CreateDirectory(outPath);
            }

            return Path.Combine(outPath ?? string.Empty, fileName);
        }

        private static string JoinPath(string basePath, string path)
        {
            // Slashes are trimmed from both ends of each part and empty parts are dropped:
            // "orders/" and "/{id}" give "orders/{id}", a null base with "orders" gives "orders",
            // and two empty parts give "".
            return string.Join(
                "/",
                new[] { basePath, path }.Select(part => (part ?? string.Empty).Trim('/')).Where(part => part.Length > 0));
        }

        private static string GetClientName(string typeName)
        {
            return typeName + "Client";
        }

        /// <summary>
        /// Gets the class name of the first representation that names an element.
        /// </summary>
        private static string GetTypeName(IEnumerable<representation> representations)
        {
            // Only the local name of the element is kept, so the generated type name drops the XML
            // namespace; no element at all gives null.
            return (from representation in representations ?? new representation[0]
                    where representation.element != null && !representation.element.IsEmpty
                    select representation.element.Name).FirstOrDefault();
        }

        private static string GetRequestTypeName(method method)
        {
            return method.request == null ? null : GetTypeName(method.request.representation);
        }

        private static string GetResponseTypeName(method method)
        {
            // The representations of all responses are merged, so the first response naming an
            // element decides the type.
            return GetTypeName((method.response ?? new response[0]).SelectMany(response => response.representation ?? new representation[0]));
        }

        /// <summary>
        /// Lists each method of the resources with its path, nested resources' paths joined.
        /// </summary>
        private IEnumerable<Operation> GetOperations()
        {
            // Each resources block passes its own base address, which every operation under it
            // keeps.
            return from resources in this.wadl.resources ?? new resources[0]
                   from operation in GetOperations(resources.@base, string.Empty, resources.resource ?? new resource[0])
                   select operation;
        }

        private static IEnumerable<Operation> GetOperations(string baseAddress, string basePath, IEnumerable<object> items)
        {
            // Items mixes methods and nested resources, hence the OfType filters; a resource's own
            // methods come before those of its children, depth first.
            foreach (resource resource in items.OfType<resource>())
            {
                // Paths accumulate: a resource "{id}" nested in "orders" gives "orders/{id}".
                string path = JoinPath(basePath, resource.path);
                object[] children = resource.Items ?? new object[0];

                foreach (method method in children.OfType<method>())
                {
                    yield return new Operation { BaseAddress = baseAddress, Path = path, Method = method };
                }

                foreach (Operation operation in GetOperations(baseAddress, path, children))
                {
                    yield return operation;
                }
            }
        }

        /// <summary>
        /// Tells whether path is an item of the collection at collectionPath, that is
        /// collectionPath followed by one {name} segment.
        /// </summary>
        private static bool IsItemPath(string path, string collectionPath)
        {
            // Example: "orders/{id}" is an item of "orders", but "orders/{id}/lines" and
            // "ordersx/{id}" are not; for an empty collectionPath, a top-level "{id}" is an item.
            string prefix = collectionPath.Length == 0 ? string.Empty : collectionPath + "/";
            return path.StartsWith(prefix, StringComparison.Ordinal) && Regex.IsMatch(path.Substring(prefix.Length), @"^\{[^}/]+\}$");
        }

        /// <summary>
        /// Maps each collection path that has a representation type, on itself or on its items,
        /// to that type; a type gets one client only.
        /// </summary>
        private Dictionary<string, Operation> GetClients()
        {
            // Materialized because the list is scanned again for every operation below.
            List<Operation> operations = this.GetOperations().ToList();
            var clients = new Dictionary<string, Operation>();

            foreach (Operation operation in operations)
            {
                string path = operation.Path;
                // A path ending in a {name} segment is cut back to its collection: "orders/{id}"
                // becomes "orders", and a lone "{id}" becomes "" since Math.Max turns -1 into 0.
                if (Regex.IsMatch(path, @"(^|/)\{[^}/]+\}$"))
                {
                    path = path.Substring(0, Math.Max(path.LastIndexOf('/'), 0));
                }

                // Item operations are listed ahead of the collection's own, so a type found on an
                // item wins; for each method the response type is tried before the request type.
                var related = operations.Where(other => IsItemPath(other.Path, path)).Concat(operations.Where(other => other.Path == path));
                string typeName = related.Select(other => GetResponseTypeName(other.Method) ?? GetRequestTypeName(other.Method)).FirstOrDefault(name => name != null);

                // The first collection path found for a type keeps it, later paths with the same
                // type get no client, and paths with no element name get none either.
                if (typeName != null && !clients.ContainsKey(typeName))
                {
                    clients.Add(typeName, new Operation { BaseAddress = operation.BaseAddress, Path = path });
                }
            }

            return clients;
        }

        /// <summary>
        /// Merges the classes of each schema that the grammars include into one namespace, each
        /// class once.
        /// </summary>
        private CodeNamespace CreateResourceClasses()
        {
            var codeNamespace = new CodeNamespace(this.ns);
            // Relative hrefs resolve against the WADL's folder; absolute ones stay as they are.
            var wadlUri = new Uri(Path.GetFullPath(this.inputFilename));

            foreach (include include in (this.wadl.grammars == null ? null : this.wadl.grammars.include) ?? new include[0])
            {
                // Each include is imported on its own, so a type shared by several schemas comes
                // back once per schema.
                CodeNamespace imported = SchemaSerializer.ImportSchemasAsClasses(new Uri(wadlUri, include.href).LocalPath, this.ns);

                foreach (CodeNamespaceImport import in imported.Imports)
                {
                    codeNamespace.Imports.Add(import);
                }

                foreach (CodeTypeDeclaration type in imported.Types)
                {
                    // Deduplication is by class name only: the first class wins, and a different
                    // class with the same name from a later schema is dropped.
                    if (!codeNamespace.Types.Cast<CodeTypeDeclaration>().Any(known => known.Name == type.Name))
                    {
                        codeNamespace.Types.Add(type);
                    }
                }
            }

            return codeNamespace;
        }

        /// <summary>
        /// Creates the service contract with an operation for each method of each resource.
        /// </summary>
        private CodeTypeDeclaration CreateServiceContract()
        {
            var contract = new CodeTypeDeclaration(this.ContractName) { IsInterface = true };
            contract.CustomAttributes.Add(new CodeAttributeDeclaration(new CodeTypeReference(typeof(ServiceContractAttribute))));

            foreach (Operation operation in this.GetOperations())
            {
                method method = operation.Method;
                var member = new CodeMemberMethod
                {
                    Name = method.id ?? CodeIdentifier.MakePascal(method.name.ToLowerInvariant())
                        + string.Concat(operation.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(CodeIdentifier.MakePascal))
                };

                // Only "GET" gets WebGet; every other verb becomes WebInvoke with its Method set
                // explicitly.
                CodeAttributeDeclaration web = method.name == "GET"
                    ? new CodeAttributeDeclaration(new CodeTypeReference(typeof(WebGetAttribute)))
                    : new CodeAttributeDeclaration(
                        new CodeTypeReference(typeof(WebInvokeAttribute)),
                        new CodeAttributeArgument("Method", new CodePrimitiveExpression(method.name)));
                // The template is the path without the base address, which the endpoint supplies.
                web.Arguments.Add(new CodeAttributeArgument("UriTemplate", new CodePrimitiveExpression(operation.Path)));
                member.CustomAttributes.Add(new CodeAttributeDeclaration(new CodeTypeReference(typeof(OperationContractAttribute))));
                member.CustomAttributes.Add(web);

                // One string parameter per {name} in the path, in path order, named exactly as
                // written there.
                foreach (Match match in TemplatePattern.Matches(operation.Path))
                {
                    member.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), match.Groups[1].Value));
                }

                string requestType = GetRequestTypeName(method);
                if (requestType != null)
                {
                    // The body always comes after the template parameters and is named "item".
                    member.Parameters.Add(new CodeParameterDeclarationExpression(requestType, "item"));
                }

                string responseType = GetResponseTypeName(method);
                if (responseType != null)
                {
                    // Without a response element the method stays void.
                    member.ReturnType = new CodeTypeReference(responseType);
                }

                contract.Members.Add(member);
            }

            return contract;
        }

        /// <summary>
        /// Creates the client of one collection path, with a method for each verb that the WADL
        /// declares on the collection and on its items.
        /// </summary>
        private CodeTypeDeclaration CreateServiceClient(KeyValuePair<string, Operation> client)
        {
            string path = client.Value.Path;
            // The key is the element name, used both as the generic argument of RestClientBase and
            // as the stem of the client's name.
            var type = new CodeTypeReference(client.Key);
            var declaration = new CodeTypeDeclaration(GetClientName(client.Key))
            {
                BaseTypes = { new CodeTypeReference("Obmero.Soa.Restclient.Client.RestClientBase", type) }
            };

            var defaultConstructor = new CodeConstructor { Attributes = MemberAttributes.Public };
            // Passing the class's own name matches the endpoint name written by
            // CreateDefaultConfigFile.
            defaultConstructor.BaseConstructorArgs.Add(new CodePrimitiveExpression(declaration.Name));
            var uriConstructor = new CodeConstructor { Attributes = MemberAttributes.Public };
            uriConstructor.Parameters.Add(new CodeParameterDeclarationExpression(typeof(Uri), "baseUri"));
            uriConstructor.BaseConstructorArgs.Add(new CodeArgumentReferenceExpression("baseUri"));
            declaration.Members.Add(defaultConstructor);
            declaration.Members.Add(uriConstructor);

            List<Operation> operations = this.GetOperations().ToList();
            List<Operation> itemOperations = operations.Where(operation => IsItemPath(operation.Path, path)).ToList();
            var id = new CodeParameterDeclarationExpression(typeof(string), "id");
            var item = new CodeParameterDeclarationExpression(type, "item");

            // Distinct gives each verb one method even when several item resources declare it;
            // verbs other than GET, PUT and DELETE produce none, so POST on an item is skipped.
            foreach (string verb in itemOperations.Select(operation => operation.Method.name).Distinct())
            {
                switch (verb)
                {
                    case "GET":
                        declaration.Members.Add(CreateClientMethod("GetItem", type, "OnGetItem", id));
                        break;
                    case "PUT":
                        declaration.Members.Add(CreateClientMethod("UpdateItem", type, "OnUpdateItem", id, item));
                        break;
                    case "DELETE":
                        declaration.Members.Add(CreateClientMethod("DeleteItem", null, "OnDeleteItem", id));
                        break;
                }
            }

            foreach (string verb in operations.Where(operation => operation.Path == path).Select(operation => operation.Method.name).Distinct())
            {
                switch (verb)
                {
                    case "GET":
                        // With item operations, GET on the collection lists items keyed by id;
                        // without them the path is a single resource, read by a GetItem with no
                        // id, which cannot clash with the item GetItem since none was added above.
                        declaration.Members.Add(itemOperations.Count > 0
                            ? CreateClientMethod("GetItems", new CodeTypeReference("System.Collections.Generic.IDictionary", new CodeTypeReference(typeof(string)), type), "OnGetItems")
                            : CreateClientMethod("GetItem", type, "OnGetItem"));
                        break;
                    case "POST":
                        declaration.Members.Add(CreateClientMethod("AddItem", type, "OnAddItem", item));
                        break;
                    case "PUT":
                        // This parameterless-id UpdateItem and DeleteItem can sit beside the item
                        // versions as overloads with different parameters.
                        declaration.Members.Add(CreateClientMethod("UpdateItem", type, "OnUpdateItem", item));
                        break;
                    case "DELETE":
                        declaration.Members.Add(CreateClientMethod("DeleteItem", null, "OnDeleteItem"));
                        break;
                }
            }

            return declaration;
        }

        /// <summary>
        /// Creates a public method that hands its parameters on to the base class method
        /// baseMethod and returns its result, unless returnType is null.
        /// </summary>
        private static CodeMemberMethod CreateClientMethod(string name, CodeTypeReference returnType, string baseMethod, params CodeParameterDeclarationExpression[] parameters)
        {
            // Final keeps the generated method non-virtual.
            var member = new CodeMemberMethod { Name = name, Attributes = MemberAttributes.Public | MemberAttributes.Final, ReturnType = returnType };
            member.Parameters.AddRange(parameters);

            var call = new CodeMethodInvokeExpression(
                new CodeBaseReferenceExpression(),
                baseMethod,
                parameters.Select(parameter => (CodeExpression)new CodeArgumentReferenceExpression(parameter.Name)).ToArray());
            // A null return type yields a void method with a plain call; otherwise the call's
            // result is returned.
            member.Statements.Add(returnType == null ? (CodeStatement)new CodeExpressionStatement(call) : new CodeMethodReturnStatement(call));

            return member;
        }

        /// <summary>
        /// A WADL method with the address and path of its resource.
        /// </summary>
        private class Operation
        {
            /// <summary>
            /// Taken from the base of the enclosing resources block.
            /// </summary>
            public string BaseAddress { get; set; }

            public string Path { get; set; }

            /// <summary>
            /// Left null in the entries made by GetClients, which only carry address and path.
            /// </summary>
            public method Method { get; set; }
        }
    }
}
