namespace Obmero.Soa.Restclient
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    using Obmero.Soa.Restclient.CodeToWadl;
    using Obmero.Soa.Restclient.WadlToCode;

    /// <summary>
    /// The main command line interface for code-to-wadl and wadl-to-code generation.
    /// </summary>
    class Program
    {
        /// <summary>
        /// The method initializing the default parameters.
        /// </summary>
        /// <returns>A Dictionary containing the relevant parameters.</returns>
        private static Dictionary<string, string> GetDefaultArguments()
        {
            // Callers read "language", "namespace" and "out" by indexer without checking, so these
            // three keys must always be present; an empty "out" is passed through to the
            // generators unchanged.
            return new Dictionary<string, string>
                       {
                           { "language", "CS" },
                           { "namespace", "CodeGeneratedFromWadl" },
                           { "out", string.Empty }
                       };
        }
        /// <summary>
        /// Creates key-value-pairs out of the given command line arguments.
        /// </summary>
        /// <param name="args">The original command line arguments.</param>
        /// <returns>A Dictionary containing the command line arguments.</returns>
        private static Dictionary<string, string> GetArguments(string[] args)
        {
            Dictionary<string, string> arguments = GetDefaultArguments();

            // Go through the command line arguments.
            foreach (string s in args)
            {
                // Splitting on every colon means "/out:C:\gen" yields three parts; only the /out
                // branch rejoins them, other switches keep just the text up to the second colon.
                string[] keyValue = s.Split(':');

                // If the argument is comprised by key and value.
                switch (keyValue[0].ToLowerInvariant())
                {
                    case "/l":
                    case "/language":
                        // A switch given without a colon, such as "/l", has no second element and
                        // throws IndexOutOfRangeException here.
                        arguments["language"] = keyValue[1];
                        break;
                    case "/n":
                    case "/namespace":
                        arguments["namespace"] = keyValue[1];
                        break;
                    case "/nobanner":
                        // Only the presence of the key matters; Main tests it with ContainsKey.
                        arguments["nobanner"] = string.Empty;
                        break;
                    case "/o":
                    case "/out":
                        // Rejoins everything after the first colon, so "/out:C:\gen" gives
                        // "C:\gen".
                        arguments["out"] = string.Join(":", keyValue, 1, keyValue.Length - 1);
                        break;
                    default:

                        // Per default, the key and value is created out of the argument.
                        if (keyValue.Length > 1)
                        {
                            // Unknown switches are kept with their leading slashes removed, and a
                            // later duplicate overwrites an earlier one. A bare argument such as
                            // the input file name has no colon and is skipped.
                            arguments[keyValue[0].Replace("/", string.Empty)] = keyValue[1];
                        }
                        break;
                }
            }
            return arguments;
        }

        /// <summary>
        /// Prints a banner.
        /// </summary>
        private static void PrintBanner()
        {
            Console.WriteLine(Obmero.Soa.Restclient.Properties.Resources.TextHeader);
            Console.WriteLine(Obmero.Soa.Restclient.Properties.Resources.TextLicenseInfo);
        }

        /// <summary>
        /// Prints a help text which explains how this tool needs to be engaged.
        /// </summary>
        private static void PrintHelp()
        {
            Console.WriteLine(Obmero.Soa.Restclient.Properties.Resources.TextErrorInvalidFilename);
            Console.WriteLine(Obmero.Soa.Restclient.Properties.Resources.TextInfoUsage);
        }

        /// <summary>
        /// Generates a WADL file from an assembly.
        /// </summary>
        /// <param name="inputFilename">The name of the assembly.</param>
        /// <param name="args">The command line arguments.</param>
        private static void GenerateWadlFromAssembly(string inputFilename, Dictionary<string, string> args)
        {
            Assembly asm = null;

            // Try to load the assembly from the given input file name.
            try
            {
                // On a load failure the error is printed and asm stays null; the overload below is
                // still called with it.
                asm = Assembly.LoadFrom(inputFilename);
            }
            catch (Exception ex)
            {
                Console.WriteLine(Obmero.Soa.Restclient.Properties.Resources.TextErrorLoadingAssembly, ex.Message);
            }

            // Any exception the generator throws for a null assembly is caught and printed there,
            // so the tool does not crash.
            GenerateWadlFromAssembly(asm, args);
        }

        /// <summary>
        /// Generates a WADL file from an assembly.
        /// </summary>
        /// <param name="asm">The assembly.</param>
        /// <param name="args">The command line arguments.</param>
        private static void GenerateWadlFromAssembly(Assembly asm, Dictionary<string, string> args)
        {
            try
            {
                // Generate the WADL file out of the given assembly.
                var generator = new CodeToWadlGenerator();
                generator.CreateServiceDescription(asm, args["out"]);
            }
            catch (Exception ex)
            {
                Console.WriteLine(Obmero.Soa.Restclient.Properties.Resources.TextErrorGeneratingWadl, ex.Message);
            }
        }

        /// <summary>
        /// Generates code out of a WADL file.
        /// </summary>
        /// <param name="inputFilename">The input file name.</param>
        /// <param name="args">The command line argument.</param>
        private static void GenerateCodeFromWadl(string inputFilename, Dictionary<string, string> args)
        {
            string genLang = args["language"];
            string outPath = args["out"];

            // Instantiate the WadlToCodeGenerator and call the necessary methods to
            // generate the code files.
            var generator = new WadlToCodeGenerator(inputFilename, args["namespace"]);

            // First, generate the resource class file.
            generator.GetGeneratedCodeAsFile(GeneratedFileType.ResourceClass, outPath, genLang);

            // Next, generate the service contract file.
            generator.GetGeneratedCodeAsFile(GeneratedFileType.ServiceContract, outPath, genLang);

            // Finally, generate the service client file.
            generator.GetGeneratedCodeAsFile(GeneratedFileType.ServiceClient, outPath, genLang);

            // Create a default config file.
            generator.CreateDefaultConfigFile(outPath);
        }

        /// <summary>
        /// The main method.
        /// </summary>
        /// <param name="args">The command line arguments.</param>
        static void Main(string[] args)
        {
            // First, parse the command line parameters.
            Dictionary<string, string> arguments = GetArguments(args);

            // Print the banner.
            if (!arguments.ContainsKey("nobanner"))
            {
                PrintBanner();
            }

            // If an argument is given.
            if (args.Length > 0)
            {
                // The input file must be the first argument even though switches are parsed from
                // every position. A first argument that is a switch fails the existence check and
                // is reported as a missing file.
                string fileName = args[0];

                // If the given path is a file.
                if (File.Exists(fileName))
                {
                    // Upper-casing lets ".wadl", ".Dll" and similar match the cases below.
                    string extension = Path.GetExtension(fileName).ToUpperInvariant();

                    // Determine what kind of file this is.
                    switch (extension)
                    {
                        case ".WADL":
                            GenerateCodeFromWadl(fileName, arguments);
                            break;
                        case ".EXE":
                        case ".DLL":
                            GenerateWadlFromAssembly(fileName, arguments);
                            break;
                        default:
                            Console.WriteLine(Obmero.Soa.Restclient.Properties.Resources.TextErrorUnknownFileExtension, extension);
                            break;
                    }
                }
                else
                {
                    Console.WriteLine(Obmero.Soa.Restclient.Properties.Resources.TextErrorFileDoesNotExist, fileName);
                }
            }
            else
            {
                // No arguments at all shows the help text; the banner has already printed because
                // "nobanner" could not have been given.
                PrintHelp();
            }
        }
    }
}
