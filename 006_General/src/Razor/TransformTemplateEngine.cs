/*
 * Compiles one Razor template file into a .NET assembly when constructed, then renders models
 * through it. The constructor hooks AppDomain assembly resolution and builds the Razor engine
 * before CompileScript, which needs that engine. CompileScript turns the template into a CodeDOM
 * unit, compiles it to a temporary DLL and passes it to LoadAssembly, which makes the generated
 * class the CurrentTemplate. Process fills the template's Model, executes it and returns the
 * buffered text. If compiling or loading fails, only a debug line is written and CurrentTemplate
 * stays null.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Razor;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using DataModel.Models;

namespace General.Razor
{
    public class TransformTemplateEngine
    {
        /// <summary>
        /// Holds the instance created by LoadAssembly; null from the start of each compile until a
        /// load succeeds.
        /// </summary>
        private RazorTemplateBase _currentTemplate;



        readonly RazorTemplateEngine _engine;
        public RazorTemplateBase CurrentTemplate
        {
            get { return _currentTemplate; }
            set { _currentTemplate = value; }
        }



        public TransformTemplateEngine(string templateFile)
        {
            System.AppDomain currentDomain = System.AppDomain.CurrentDomain;

            // Added to the whole AppDomain on every construction and removed nowhere here, so it
            // handles resolution failures for all code in the domain.
            currentDomain.AssemblyResolve += new ResolveEventHandler(ResolveReferencedAssembly);


            _engine = SetupRazorEngine();
            CompileScript(templateFile);
        }



        /// <summary>
        /// Called when the runtime cannot find an assembly. The requested simple name (text before
        /// the first comma) is compared with each assembly this one references; on a match the DLL
        /// of that name is loaded from a fixed directory. For example, "Foo, Culture=neutral"
        /// matching a reference named Foo loads Foo.dll. Otherwise null leaves the request
        /// unresolved by this handler.
        /// </summary>
        private Assembly ResolveReferencedAssembly(object sender, ResolveEventArgs args)
        {
            if (args.RequestingAssembly != null)
                System.Diagnostics.Debug.WriteLine(args.RequestingAssembly.FullName);
            string path = "";
            Assembly execAssembly = Assembly.GetExecutingAssembly();
            AssemblyName[] references = execAssembly.GetReferencedAssemblies();
            foreach (AssemblyName name in references)
            {
                if (name.FullName.Substring(0, name.FullName.IndexOf(",")) == args.Name.Split(',')[0])
                {
                    path = @"C:\Myassemblies\" + args.Name.Split(',')[0] + ".dll";
                    break;
                }
            }
            if (!string.IsNullOrEmpty(path))
            {
                return Assembly.LoadFrom(path);
            }
            else
                return null;
        }

        /// <summary>
        /// Loads the compiled DLL, finds RazorOutput.Template (the namespace and class set in
        /// SetupRazorEngine) and creates it. Each failure writes a debug line and returns, leaving
        /// CurrentTemplate as it was.
        /// </summary>
        private void LoadAssembly(string outputAssemblyName)
        {
            Assembly asm=Assembly.LoadFrom(outputAssemblyName);
            if (asm == null)
            {
                System.Diagnostics.Debug.WriteLine("Error loading template assembly");
                return;
            }

            Type type = asm.GetType("RazorOutput.Template");
            if (type == null)
            {
                System.Diagnostics.Debug.WriteLine(String.Format("Could not find type RazorOutput.Template in assembly {0}", asm.FullName));
                return;
            }


            var template = Activator.CreateInstance(type) as RazorTemplateBase;
            if (template == null)
            {
                System.Diagnostics.Debug.WriteLine("Could not construct RazorOutput.Template or it does not inherit from TemplateBase");
                return;
            }

            CurrentTemplate = template;
        }

        private void CompileScript(string templateFile)
        {
            // Cleared first so a failed compile cannot leave the previously loaded template in
            // place.
            CurrentTemplate = null;

            // The tick count makes the name unique per call, so the cached-assembly branch below
            // is reached only if two compilations land on the same tick. Path separators and drive
            // colons are replaced so the template path fits in one file name.
            var outputAssemblyName = String.Format("Temp_{0}_{1}.dll", templateFile.Replace("\\", "_").Replace("/", "_").Replace(":", "_"), DateTime.Now.Ticks);

            if (File.Exists(outputAssemblyName))
            {
                LoadAssembly(outputAssemblyName);
                return;
            }

            GeneratorResults razorResult;

            using (TextReader reader = new StreamReader(templateFile))
            {
                razorResult = _engine.GenerateCode(reader);
            }


            var codeProvider = new CSharpCodeProvider();
            var generatedCode = "";
            using (var writer = new StringWriter())
            {
                // The C# text is only written to debug output; the compile below works from the
                // same CodeDOM unit.
                codeProvider.GenerateCodeFromCompileUnit(razorResult.GeneratedCode, writer, new CodeGeneratorOptions());
                generatedCode = writer.GetStringBuilder().ToString();
                System.Diagnostics.Debug.WriteLine(generatedCode);
            }

            // The assemblies are named by their local paths.
            var compilerParameters = new CompilerParameters(new[] { 
                typeof(TransformTemplateEngine).Assembly.Location,
                typeof(Qualified).Assembly.Location
            }, outputAssemblyName);
            // System.Core supplies System.Linq, one of the namespaces SetupRazorEngine imports
            // into every template.
            compilerParameters.ReferencedAssemblies.Add("System.dll");
            compilerParameters.ReferencedAssemblies.Add("System.Core.dll");
            // The output path is a bare file name, so the DLL is written to the current working
            // directory.
            var results = codeProvider.CompileAssemblyFromDom(compilerParameters, razorResult.GeneratedCode);
            

            if (results.Errors.HasErrors)
            {
                // HasErrors guarantees a non-warning error exists, so First finds one; only that
                // first error is reported.
                var err = results.Errors.OfType<CompilerError>().First((ce) => !ce.IsWarning);

                System.Diagnostics.Debug.WriteLine(String.Format("Error Compiling Template: ({0}, {1}) {2}", err.Line, err.Column, err.ErrorText));
            }
            else
            {
                LoadAssembly(outputAssemblyName);
            }
        }

        private RazorTemplateEngine SetupRazorEngine()
        {
            // The namespace, class name and base class set here must match what LoadAssembly looks
            // up and casts to.
            var host = new RazorEngineHost(new CSharpRazorCodeLanguage());
            host.DefaultBaseClass = typeof(RazorTemplateBase).FullName;
            host.DefaultNamespace = "RazorOutput";
            host.DefaultClassName = "Template";
            host.NamespaceImports.Add("System");
            host.NamespaceImports.Add("System.Collections.Generic");
            host.NamespaceImports.Add("DataModel.Models");
            host.NamespaceImports.Add("DataModel.ReportModels");
            host.NamespaceImports.Add("Helpers");
            host.NamespaceImports.Add("System.Linq");

            return new RazorTemplateEngine(host);
        }

        /// <summary>
        /// Requires a loaded template. The buffer is cleared after reading so each call returns
        /// only its own output.
        /// </summary>
        public string Process(object model)
        {
            CurrentTemplate.Model = model;
            CurrentTemplate.Execute();

            var result = CurrentTemplate.Buffer.ToString();
            CurrentTemplate.Buffer.Clear();

            return result;
        }
    }
}
