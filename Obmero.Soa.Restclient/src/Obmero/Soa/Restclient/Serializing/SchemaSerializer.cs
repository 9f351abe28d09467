namespace Obmero.Soa.Restclient.Serializing
{
    using System;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Data;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents the schema serializer.
    /// </summary>
    public class SchemaSerializer
    {
        /// <summary>
        /// Collects diagnostics from schema reading and compilation: errors set HasErrors and are
        /// traced, warnings and other messages are traced only. Callers check HasErrors after the
        /// operation finishes.
        /// </summary>
        private class SchemaCompilationResult
        {
            public bool HasErrors { get; set; }

            public void ValidationCallbackWithErrorCode(object sender, ValidationEventArgs args)
            {
                string message = null;

                // A position of 0,0 means the exception carries no location, so the position
                // suffix is left off.
                if (args.Exception.LineNumber == 0 && args.Exception.LinePosition == 0)
                {
                    message = "Schema validation warning: " + args.Message;
                }
                else
                {
                    // Every severity uses the "warning" prefix; the actual severity only decides
                    // which Trace method is called.
                    message = "Schema validation warning: " + args.Message + " at " + args.Exception.LineNumber + String.Format(CultureInfo.InvariantCulture, "({0})", args.Exception.LinePosition);
                }

                switch (args.Severity)
                {
                    case XmlSeverityType.Error:
                        this.HasErrors = true;
                        Trace.TraceError(message);
                        break;
                    case XmlSeverityType.Warning:
                        Trace.TraceWarning(message);
                        break;
                    default:
                        Trace.TraceInformation(message);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the specified schema file.
        /// </summary>
        /// <param name="location">The absolute path to the schema file.</param>
        private static XmlSchema ReadSchema(string location)
        {
            // Check whether the file exists.
            if (!File.Exists(location))
            {
                throw new FileNotFoundException("Schema file not found: " + location);
            }

            var compilationResult = new SchemaCompilationResult();
            XmlSchema schema;

            // Giving the location as base URI lets relative references inside the schema resolve
            // against the file. Disposing the reader closes the stream too.
            using (var reader = new XmlTextReader(location, new StreamReader(location)))
            {
                // With no resolver, XmlSchema.Read does not fetch imported or included documents;
                // CollectIncludes loads included files explicitly instead.
                reader.XmlResolver = null;

                // XmlSchema.Read reports problems through the callback rather than throwing, so
                // HasErrors has to be checked afterwards.
                schema = XmlSchema.Read(reader, compilationResult.ValidationCallbackWithErrorCode);
            }

            if (compilationResult.HasErrors)
            {
                throw new InvalidOperationException("Resulting schema cannot be verified.");
            }

            return schema;
        }

        /// <summary>
        /// Exports the schemaTypes as classes.
        /// </summary>
        /// <param name="schema">The schema to import.</param>
        /// <param name="schemaImporter">The XmlSchemaImporter instance whose responsibility is to import the schema elements and types.</param>
        /// <param name="codeExporter">The XmlCodeExporter instance who is responsible to export the imported schema into language appropriate classes.</param>
        private static void ImportSchemaAsClasses(XmlSchema schema, XmlSchemaImporter schemaImporter, XmlCodeExporter codeExporter)
        {
            // Abstract elements are skipped because they cannot be mapped to an instantiable type.
            // Every mapping is imported before any is exported.
            if (schema != null)
            {
                var list = new ArrayList();

                foreach (XmlSchemaElement element in schema.Elements.Values)
                {

                    if (!element.IsAbstract)
                    {
                        // Import by XmlQualifiedName
                        list.Add(schemaImporter.ImportTypeMapping(element.QualifiedName));
                    }
                }

                foreach (XmlTypeMapping mapping in list)
                {
                    codeExporter.ExportTypeMapping(mapping);
                }
            }
        }

        /// <summary>
        /// Resolves the absolute uri from the base uri and relative uri.
        /// </summary>
        /// <param name="baseUri">The base uri.
        /// </param>
        /// <param name="relativeUri">The relative uri.
        /// </param>
        /// <returns>If the specified baseUri is absolute, or is relative while the relatedUri contains absoulte uri then this method returns the absolute path of that uri.</returns>
        private static Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            // Default behaviour, unless both uris are relative
            if (baseUri == null || (!baseUri.IsAbsoluteUri && baseUri.OriginalString.Length == 0))
            {
                // See if the relativeUri can make an absolute one
                var uri = new Uri(relativeUri, UriKind.RelativeOrAbsolute);
                // A relative path is resolved against the current working directory, e.g.
                // "Misc.xsd" becomes a file URI under that directory.
                if (!uri.IsAbsoluteUri)
                {
                    // Assume that the system working directory is the base uri (it can be whatever)
                    uri = new Uri(Path.GetFullPath(relativeUri));
                }

                return uri;
            }

            // Return the baseUri if the relativeUri is empty
            if (relativeUri == null || relativeUri.Length == 0)
            {
                return baseUri;
            }

            // Resolve based on the original uri type
            return new Uri(baseUri, relativeUri);
        }

        /// <summary>
        /// Gets the full path from the specified uri.
        /// </summary>
        /// <param name="uri">The absolute uri. </param>
        /// <returns>The absolute path.</returns>
        private static string GetPathFromUri(Uri uri)
        {
            if (uri != null)
            {
                // The real path, so the file is found on a case-sensitive file system too; only
                // the cache and cycle keys are upper-cased.
                return Path.GetFullPath(uri.LocalPath);
            }

            return null;
        }

        /// <summary>
        /// Collects the available schemas to XmlSchemas. Moreover, it fills up the empty schema locations in import and include statements where the schema is provided but no uri specified.
        /// </summary>
        /// <param name="schema">The schema instance.</param>
        /// <param name="baseUri">The base uri from which to be started to collect each schema via import and include statements.</param>
        /// <param name="includeSchemas">The hash table to hold the schemas against the corresponding fully qualified file paths.</param>
        /// <param name="topUri">The root of the schema file path.</param>
        private static void CollectIncludes(XmlSchema schema, Uri baseUri, Hashtable includeSchemas, string topUri)
        {
            if (schema != null)
            {
                // loop via each schema items and for import and include elements collect the available schemas.
                foreach (XmlSchemaObject ob in schema.Includes)                
                {
                    // Schema.Includes only holds XmlSchemaExternal items (import, include,
                    // redefine), so this cast does not fail.
                    XmlSchemaExternal includedSchema = (XmlSchemaExternal)ob;
                    string location = includedSchema.SchemaLocation;

                    // Imports lose their location so compilation does not try to resolve them; the
                    // imported schema has to be supplied some other way.
                    if (ob is XmlSchemaImport)
                    {
                        // The case when the contents of the xsd itself have defined import statements without referring the schemas
                        // i.e. <xs:import namespace="http://tempuri.org/Import.xsd" />
                        // In this case we have dummy schema object in the includes with empty schema and we cannot identify the schemalocation uri.
                        // Either the schema must be resolved programatically or it must be downloaded beforehand. In the latter case we need to refer
                        // those schemas via XmlSchemas obj. so that the compilation works ok.
                        includedSchema.SchemaLocation = null;                       
                    }
                    else
                    {
                        // The includedSchema.Schema property is empty for include statements such as
                        // <xs:include schemaLocation="Misc.xsd">
                        if (includedSchema.Schema == null)
                        {
                            if (location != null && location.Length > 0)
                            {
                                // Resolve the uri in case of relative reference of schema location
                                Uri schemaLocationUri = ResolveUri(baseUri, location);
                                // The upper-cased URI string is used both as the cycle check
                                // against topUri and as the cache key in includeSchemas.
                                string uri = schemaLocationUri.ToString().ToUpperInvariant();

                                // An include pointing back to the root schema gets an empty schema
                                // in the root's namespace so recursion stops; later includes of
                                // this schema are still processed.
                                if (topUri == uri)
                                {
                                    includedSchema.Schema = new XmlSchema();
                                    includedSchema.Schema.TargetNamespace = schema.TargetNamespace;
                                    includedSchema.SchemaLocation = null;
                                    continue;
                                }

                                // Each file is read once; its includes are collected right after
                                // it is cached, so a cycle between non-root files finds the cached
                                // entry and stops.
                                var includedSchemaFile = (XmlSchema)includeSchemas[uri];
                                if (includedSchemaFile == null)
                                {
                                    // Collect the available schemas in includeSchemas hash table
                                    string path = GetPathFromUri(schemaLocationUri);
                                    includedSchemaFile = ReadSchema(path);
                                    includeSchemas[uri] = includedSchemaFile;
                                    CollectIncludes(includedSchemaFile, schemaLocationUri, includeSchemas, topUri);
                                }

                                if (includedSchemaFile != null)
                                {
                                    // things are handled nicely if xs:include has absolute uri -> it handles all the imports or include elements automatically in the xs:include file
                                    includedSchema.Schema = includedSchemaFile;
                                    includedSchema.SchemaLocation = null;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compiles the specified schemas.
        /// </summary>
        /// <param name="userSchemas">The <see cref="XmlSchemas"/> holding the collections of schemas.</param>
        /// <param name="uris">The hash that holds the schema against specified key.</param>
        /// <param name="includeSchemas">The hash that holds the schema against specified key. This is useful while enumerating <see cref="XmlSchemaExternal"/>.</param>
        /// <returns>Returns the <see cref="SchemaCompilationResult"/>. </returns>
        private static SchemaCompilationResult Compile(XmlSchemas userSchemas, Hashtable uris, Hashtable includeSchemas)
        {
            // Collect the available schema files from the given schema urls
            foreach (XmlSchema schema in userSchemas)
            {
                // An empty target namespace is turned into null so it means "no namespace" for
                // compilation.
                if (schema.TargetNamespace != null && schema.TargetNamespace.Length == 0)
                {
                    schema.TargetNamespace = null;
                }

                var location = (Uri)uris[schema];
                // Every schema passed in must have a URI in uris; a missing entry makes location
                // null and the ToString call throws.
                CollectIncludes(schema, location, includeSchemas, location.ToString().ToUpperInvariant());
            }

            // Compile the schemas which results into grouping the items of each
            // schema into different types such as ComplexType, Schema.Elements, Schema.Type and Schema.SchemaTypes
            var compilationResult = new SchemaCompilationResult();
            // Compilation errors do not throw here; the caller has to check HasErrors on the
            // returned result.
            userSchemas.Compile(compilationResult.ValidationCallbackWithErrorCode, true);

            return compilationResult;
        }

        /// <summary>
        /// Imports the selected schemas into CodeNamespace.
        /// </summary>
        /// <param name="ns">The name of the namespace to be created.
        /// </param>
        /// <param name="userSchemas">The schemaTypes to import as classes.
        /// </param>
        /// <param name="includeSchemas">The schemaTypes to import as classes.
        /// </param>
        /// <returns>A <see cref="CodeNamespace"/> instance.</returns>
        /// <exception cref="ArgumentNullException">namespace is null
        ///</exception>
        private static CodeNamespace ImportSchemas(string ns, XmlSchemas userSchemas, Hashtable includeSchemas)
        {
            var codeNamespace = new CodeNamespace(ns);
            var codeExporter = new XmlCodeExporter(codeNamespace);
            // Properties are generated rather than public fields. Passing false to ImportContext
            // turns off shared-type sharing across imports.
            var schemaImporter = new XmlSchemaImporter(userSchemas, CodeGenerationOptions.GenerateProperties, new ImportContext(new CodeIdentifiers(), false));
            // Lets schemas that describe DataSets import as DataSet types instead of ordinary
            // classes.
            schemaImporter.Extensions.Add(new DataSetSchemaImporterExtension());

            // To re-generate same class files the following namespace needs to be added.
            codeNamespace.Imports.Add(new CodeNamespaceImport(typeof(System.Xml.Serialization.XmlAttributeAttribute).Namespace));

            // Get the schema types out of the top level xsd (this xsd contains xsd:import, xsd:include elements which are ignored)
            foreach (XmlSchema schema in userSchemas)
            {
                ImportSchemaAsClasses(schema, schemaImporter, codeExporter);
            }

            // Get the types from the included schema objects
            foreach (XmlSchema schema in includeSchemas.Values)
            {
                // Hashtable order is unspecified, so the order of included types in the output can
                // vary between runs.
                ImportSchemaAsClasses(schema, schemaImporter, codeExporter);
            }

            return codeNamespace;
        }

        /// <summary>
        /// Imports the schema as classes.
        /// </summary>
        /// <param name="inputFileName">Name of the input file.
        /// </param>
        /// <param name="ns">The namespace.
        /// </param>
        /// <returns>
        /// Returns the code namespace out of a WADL schema file.
        /// </returns>
        /// <exception cref="InvalidOperationException">If unable to generate code.
        /// </exception>
        public static CodeNamespace ImportSchemasAsClasses(string inputFileName, string ns)
        {
            // Set the collection of schema
            var userSchemas = new XmlSchemas();

            // Get the fully qualified schema file path
            string path = Path.GetFullPath(inputFileName);

            // Read the schema
            XmlSchema schema = ReadSchema(path);
            // Compile upper-cases this URI for the topUri key, so it matches the upper-cased
            // keys built in CollectIncludes.
            var location = new Uri(path);

            userSchemas.Add(schema, location);
            var uris = new Hashtable();
            uris.Add(schema, location);
            var includeSchemas = new Hashtable();
            SchemaCompilationResult compilationResult = Compile(userSchemas, uris, includeSchemas);

            if (compilationResult.HasErrors)
            {
                throw new InvalidOperationException("The specified schema cannot be compiled.");
            }

            CodeNamespace codeNamespace = ImportSchemas(ns, userSchemas, includeSchemas);

            CodeTypeDeclarationCollection types = codeNamespace.Types;
            if (types != null && types.Count > 0)
            {
                // Only checked when types exist; throws if a generated identifier is invalid in
                // the target language.
                CodeGenerator.ValidateIdentifiers(codeNamespace);
            }
            else
            {
                // An empty result is only traced, and the empty namespace is still returned.
                Trace.TraceWarning("No classes have been generated.");
            }

            return codeNamespace;
        }

        /// <summary>
        /// Exports an XML schema based on a given type.
        /// </summary>
        /// <param name="type">The XML schema type.</param>
        /// <returns>An XmlSchemas instance.</returns>
        public static XmlSchemas WriteSchemaFromType(Type type)
        {
            var importer = new XmlReflectionImporter();
            var schemas = new XmlSchemas();
            var exporter = new XmlSchemaExporter(schemas);

            // Only public types allowed.
            if (!type.IsPublic || (type.IsAbstract && type.IsSealed) || type.IsInterface || type.ContainsGenericParameters)
            {
                // Rejects non-public types, static classes (abstract and sealed together),
                // interfaces and open generics, none of which XmlReflectionImporter can map. A
                // plain abstract or a sealed class passes this check.
                throw new ArgumentException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "The specified type {0} cannot be serialized to a schema. Make sure that the type is neither abstract nor sealed, and is not an interface.",
                        type.FullName));
            }

            XmlTypeMapping mapping = importer.ImportTypeMapping(type);
            exporter.ExportTypeMapping(mapping);

            var compilationResult = new SchemaCompilationResult();
            // The second argument is false here, unlike Compile above, which passes true.
            schemas.Compile(compilationResult.ValidationCallbackWithErrorCode, false);

            if (compilationResult.HasErrors)
            {
                throw new InvalidOperationException("Resulting schema cannot be verified.");
            }

            return schemas;
        }
    }
}
