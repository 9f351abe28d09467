/*
 * Tests drive a WADL and code generator in-process by invoking its entry point with the console
 * redirected, then check what it printed and the files it wrote. The tests cover argument errors,
 * WADL-to-C# output compiled against the client library, WADL generated from this test assembly
 * and fed back in, schemas that include each other, and a second program's entry point. Each test
 * instance writes under its own temp directory, which Dispose removes. Parallel runs are disabled
 * because Run swaps the process-wide Console.Out, so concurrent tests would capture each other's
 * output.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Obmero.Tests
{
    using System;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Web;
    using System.Xml.Linq;

    using Microsoft.CSharp;
    using Obmero.Soa.Restclient.Client;
    using Obmero.Soa.Restclient.Serializing;
    using Xunit;

    /// <summary>
    /// Input for the code-to-WADL test, where the three operations are expected to collapse into
    /// two resources because GetOrder and DeleteOrder share a template.
    /// </summary>
    [ServiceContract]
    public interface IShopContract
    {
        [OperationContract]
        [WebGet(UriTemplate = "orders/{id}")]
        Order GetOrder(string id);

        [OperationContract]
        [WebInvoke(UriTemplate = "orders")]
        Order AddOrder(Order order);

        [OperationContract]
        [WebInvoke(Method = "DELETE", UriTemplate = "orders/{id}")]
        void DeleteOrder(string id);
    }

    public sealed class ToolTests : IDisposable
    {
        /// <summary>
        /// The tool is found through one of its types so Run can call its entry point without
        /// starting a separate process.
        /// </summary>
        private static readonly Assembly Tool = typeof(SchemaSerializer).Assembly;

        /// <summary>
        /// WADL elements are queried in this namespace; a bare element name would match nothing.
        /// </summary>
        private static readonly XNamespace Wadl = "http://wadl.dev.java.net/2009/02";

        /// <summary>
        /// Not created here, which is why Dispose checks that the directory exists before deleting
        /// it.
        /// </summary>
        private readonly string outPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(this.outPath))
            {
                Directory.Delete(this.outPath, true);
            }
        }

        /// <summary>
        /// Runs the Main of a program with args and returns what it printed.
        /// </summary>
        private static string Run(Assembly program, params string[] args)
        {
            // The original writer is kept so the finally block can restore it even when Main
            // throws; otherwise later tests would keep writing into this test's buffer.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);

            try
            {
                // Arguments are wrapped in an object array to match a single string[] parameter;
                // reflection wraps anything Main throws in TargetInvocationException.
                program.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }

            return output.ToString();
        }

        [Fact]
        public void NoArgumentsPrintsBannerAndHelp()
        {
            string output = Run(Tool);

            Assert.Contains("WADL to code and code to WADL generator", output);
            Assert.Contains("Error: no input file given.", output);
            Assert.Contains("/nobanner", output);
        }

        [Fact]
        public void ErrorsArePrintedWithoutBanner()
        {
            Directory.CreateDirectory(this.outPath);
            string text = Path.Combine(this.outPath, "shop.txt");
            string noAssembly = Path.Combine(this.outPath, "shop.dll");
            File.WriteAllText(text, "shop");
            File.WriteAllText(noAssembly, "shop");

            // The extension is reported upper-cased (.TXT for shop.txt).
            Assert.Equal("Error: the file missing.wadl does not exist.", Run(Tool, "missing.wadl", "/nobanner").Trim());
            Assert.Equal("Error: unknown file extension .TXT; expected .wadl, .dll or .exe.", Run(Tool, text, "/nobanner").Trim());

            // A .dll file that is not an assembly gives two lines, the load failure and then the
            // WADL failure; splitting on '\n' may leave '\r' at line ends, which StartsWith
            // tolerates.
            string[] lines = Run(Tool, noAssembly, "/nobanner").Trim().Split('\n');
            Assert.StartsWith("Error loading the assembly: ", lines[0]);
            Assert.StartsWith("Error generating the WADL: ", lines[1]);
        }

        [Fact]
        public void WadlToCodeWritesCodeThatCompilesWithTheClientLibrary()
        {
            // The WADL path is relative to the working directory.
            Run(Tool, "example/shop.wadl", "/n:Shop", "/o:" + this.outPath);

            // Names are sorted so the check does not depend on directory listing order.
            string[] files = Directory.GetFiles(this.outPath).Select(Path.GetFileName).OrderBy(name => name).ToArray();
            Assert.Equal(new[] { "App.config", "shop.ResourceClass.cs", "shop.ServiceClient.cs", "shop.ServiceContract.cs" }, files);

            XElement endpoint = XDocument.Load(Path.Combine(this.outPath, "App.config")).Descendants("endpoint").Single();
            Assert.Equal("OrderClient", (string)endpoint.Attribute("name"));
            Assert.Equal("http://localhost:8080/shop/orders", (string)endpoint.Attribute("address"));
            Assert.Equal("Shop.IShopService", (string)endpoint.Attribute("contract"));

            // The client library's location is referenced so generated clients deriving from
            // RestClientBase<> resolve; the output lands in outPath and is removed with it.
            var parameters = new CompilerParameters(
                new[] { "System.dll", "System.Xml.dll", "System.ServiceModel.dll", "System.ServiceModel.Web.dll", typeof(RestClientBase<>).Assembly.Location },
                Path.Combine(this.outPath, "shop.dll"));
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, Directory.GetFiles(this.outPath, "*.cs"));

            // On failure the message lists every compiler error.
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
            Type client = results.CompiledAssembly.GetType("Shop.OrderClient");
            Assert.Equal(typeof(RestClientBase<>), client.BaseType.GetGenericTypeDefinition());
            // DeclaredOnly leaves out inherited members, so only methods generated on the client
            // count.
            Assert.Equal(
                new[] { "AddItem", "DeleteItem", "GetItem", "GetItems", "UpdateItem" },
                client.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Select(method => method.Name).OrderBy(name => name));
        }

        [Fact]
        public void CodeToWadlDescribesTheContractAndGivesBackTheSameOperations()
        {
            // The test assembly itself is the input, and the WADL file is named after it.
            Run(Tool, typeof(IShopContract).Assembly.Location, "/o:" + this.outPath);

            string wadlFile = Path.Combine(this.outPath, "Obmero.Tests.wadl");
            XDocument wadl = XDocument.Load(wadlFile);
            // Each resource is flattened to its path followed by its method names, for example
            // "orders/{id} GET DELETE".
            Assert.Equal(
                new[] { "orders/{id} GET DELETE", "orders POST" },
                wadl.Descendants(Wadl + "resource").Select(
                    resource => string.Join(" ", new[] { (string)resource.Attribute("path") }.Concat(resource.Elements(Wadl + "method").Select(method => (string)method.Attribute("name"))))));
            // Exactly one param is expected, so the shared {id} is declared once.
            XElement param = wadl.Descendants(Wadl + "param").Single();
            Assert.Equal("id template", (string)param.Attribute("name") + " " + (string)param.Attribute("style"));
            string include = (string)wadl.Descendants(Wadl + "include").Single().Attribute("href");
            Assert.Contains("name=\"Order\"", File.ReadAllText(Path.Combine(this.outPath, include)));

            // Round trip: the WADL just produced is turned back into code.
            Run(Tool, wadlFile, "/n:Shop", "/o:" + this.outPath);
            string contract = File.ReadAllText(Path.Combine(this.outPath, "Obmero.Tests.ServiceContract.cs"));
            // The expected text needs a bare \n plus eight spaces between attribute and signature;
            // AddOrder's parameter comes back named item.
            Assert.Contains("WebGetAttribute(UriTemplate=\"orders/{id}\")]\n        Order GetOrder(string id);", contract);
            Assert.Contains("WebInvokeAttribute(Method=\"POST\", UriTemplate=\"orders\")]\n        Order AddOrder(Order item);", contract);
            Assert.Contains("WebInvokeAttribute(Method=\"DELETE\", UriTemplate=\"orders/{id}\")]\n        void DeleteOrder(string id);", contract);
        }

        [Fact]
        public void SchemaIncludesAreReadByTheirOwnPathAndIncludingTheRootStops()
        {
            // {0} is the include location and {1} the schema body; Main.xsd and Parts.xsd include
            // each other, forming a cycle.
            const string Schema = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:include schemaLocation='{0}' />{1}</xs:schema>";
            Directory.CreateDirectory(this.outPath);
            File.WriteAllText(
                Path.Combine(this.outPath, "Main.xsd"),
                string.Format(Schema, "Parts.xsd", "<xs:element name='Main'><xs:complexType><xs:sequence><xs:element ref='Part' /></xs:sequence></xs:complexType></xs:element>"));
            File.WriteAllText(
                Path.Combine(this.outPath, "Parts.xsd"),
                string.Format(Schema, "Main.xsd", "<xs:element name='Part'><xs:complexType><xs:attribute name='name' type='xs:string' /></xs:complexType></xs:element>"));

            CodeNamespace code = SchemaSerializer.ImportSchemasAsClasses(Path.Combine(this.outPath, "Main.xsd"), "Parts");

            // Exactly Main and Part, each once, shows the cycle was followed and then stopped.
            Assert.Equal(new[] { "Main", "Part" }, code.Types.Cast<CodeTypeDeclaration>().Select(type => type.Name).OrderBy(name => name));
        }

        [Fact]
        public void AxisWadlPrintsItsAboutTextOrLoadsTheFile()
        {
            Assembly axis = Assembly.Load("Axis.WADL");
            // Written to the working directory, not outPath, so Dispose does not remove it.
            File.WriteAllText("axis.xml", "<application />");

            Assert.Contains("Axis.WADL", Run(axis));
            // A relative and an absolute path both load silently.
            Assert.Equal(string.Empty, Run(axis, "axis.xml"));
            Assert.Equal(string.Empty, Run(axis, Path.GetFullPath("axis.xml")));
            // The missing file surfaces as the inner exception that reflection wrapped.
            Assert.IsType<FileNotFoundException>(Assert.Throws<TargetInvocationException>(() => Run(axis, "missing.xml")).InnerException);
        }
    }
}
