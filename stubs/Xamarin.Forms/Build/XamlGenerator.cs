// The XAML build step of the Xamarin.Forms stand-in (stands in for Xamarin.Forms' XamlG task): for each .xaml
// handed in as AdditionalFiles with an x:Class, writes the partial class with one field per x:Name of the root
// name scope and InitializeComponent(), which loads the embedded XAML at run time and then looks the names up.
// A class whose own pieces already declare InitializeComponent gets nothing.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace Xamarin.Forms.Build
{
    [Generator]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        const string ToolkitNs = "http://xamarin.com/schemas/2020/toolkit";
        const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";

        static readonly DiagnosticDescriptor BadXaml = new DiagnosticDescriptor(
            "XFB001", "XAML not read", "{0}: {1}", "XAML", DiagnosticSeverity.Warning, true);

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider
                .Where(t => t.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Select((t, ct) => Read(t.Path, t.GetText(ct)?.ToString()));
            context.RegisterSourceOutput(files.Combine(context.CompilationProvider), (spc, pair) => Emit(spc, pair.Left, pair.Right));
        }

        sealed class XamlFile : IEquatable<XamlFile>
        {
            public string Path, Error, Class, Key;
            public TypeRef Root;
            public List<KeyValuePair<string, TypeRef>> Names = new List<KeyValuePair<string, TypeRef>>();
            public bool Equals(XamlFile other) => other != null && other.Path == Path && other.Key == Key;
            public override bool Equals(object obj) => Equals(obj as XamlFile);
            public override int GetHashCode() => (Path + Key).GetHashCode();
        }

        struct TypeRef
        {
            public string Ns, Name;
        }

        static XamlFile Read(string path, string text)
        {
            var file = new XamlFile { Path = path, Key = text ?? "" };
            try
            {
                var root = XDocument.Parse(text ?? "").Root;
                file.Class = (string)root.Attribute(XName.Get("Class", X2009)) ?? (string)root.Attribute(XName.Get("Class", X2006));
                file.Root = Ref(root);
                Collect(root, file);
            }
            catch (Exception e)
            {
                file.Error = e.Message;
            }
            return file;
        }

        static TypeRef Ref(XElement e) => new TypeRef { Ns = e.Name.NamespaceName, Name = e.Name.LocalName };

        static void Collect(XElement e, XamlFile file)
        {
            if (e.Name.NamespaceName == FormsNs && (e.Name.LocalName == "DataTemplate" || e.Name.LocalName == "ControlTemplate"))
                return;
            var name = (string)e.Attribute(XName.Get("Name", X2009)) ?? (string)e.Attribute(XName.Get("Name", X2006));
            if (name != null && !e.Name.LocalName.Contains(".") && !file.Names.Any(n => n.Key == name))
                file.Names.Add(new KeyValuePair<string, TypeRef>(name, Ref(e)));
            foreach (var child in e.Elements())
                Collect(child, file);
        }

        static INamedTypeSymbol Resolve(Compilation compilation, TypeRef t)
        {
            string full;
            if (t.Ns == FormsNs)
                full = "Xamarin.Forms." + t.Name;
            else if (t.Ns == ToolkitNs)
                full = "Xamarin.CommunityToolkit.UI.Views." + t.Name;
            else if (t.Ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
                full = t.Ns.Substring("clr-namespace:".Length).Split(';')[0].Trim() + "." + t.Name;
            else if (t.Ns == X2009 || t.Ns == X2006)
                full = "System." + t.Name;
            else
                return null;
            return compilation.GetTypeByMetadataName(full);
        }

        static string TypeName(Compilation compilation, TypeRef t)
        {
            var symbol = Resolve(compilation, t) ?? compilation.GetTypeByMetadataName("Xamarin.Forms.Element");
            return symbol == null ? "object" : symbol.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
        }

        static void Emit(SourceProductionContext spc, XamlFile file, Compilation compilation)
        {
            if (file.Error != null)
            {
                spc.ReportDiagnostic(Diagnostic.Create(BadXaml, Location.None, file.Path, file.Error));
                return;
            }
            if (string.IsNullOrEmpty(file.Class))
                return;
            var existing = compilation.GetTypeByMetadataName(file.Class);
            if (existing != null && existing.GetMembers("InitializeComponent").Length > 0)
                return;

            int dot = file.Class.LastIndexOf('.');
            string ns = dot < 0 ? null : file.Class.Substring(0, dot), cls = file.Class.Substring(dot + 1);
            string head = existing == null ? "public partial class " + cls + " : " + TypeName(compilation, file.Root)
                : existing.BaseType == null || existing.BaseType.SpecialType == SpecialType.System_Object
                    ? "partial class " + cls + " : " + TypeName(compilation, file.Root)
                    : "partial class " + cls;
            const string Gen = "[global::System.CodeDom.Compiler.GeneratedCode(\"Xamarin.Forms.Build\", \"1.0\")]";

            var sb = new StringBuilder();
            sb.Append("// <auto-generated>from ").Append(System.IO.Path.GetFileName(file.Path)).AppendLine(" by the Xamarin.Forms stand-in's XAML build step</auto-generated>");
            sb.AppendLine("#pragma warning disable");
            if (ns != null)
                sb.Append("namespace ").AppendLine(ns).AppendLine("{");
            sb.Append("    ").AppendLine(head).AppendLine("    {");
            var fields = file.Names.Where(n => existing == null || existing.GetMembers(n.Key).Length == 0)
                .Select(n => new KeyValuePair<string, string>(n.Key, TypeName(compilation, n.Value))).ToList();
            foreach (var f in fields)
                sb.Append("        ").AppendLine(Gen).Append("        private ").Append(f.Value).Append(' ').Append(f.Key).AppendLine(";");
            sb.Append("        ").AppendLine(Gen);
            sb.AppendLine("        private void InitializeComponent()").AppendLine("        {");
            sb.Append("            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::").Append(file.Class).AppendLine("));");
            foreach (var f in fields)
                sb.Append("            this.").Append(f.Key).Append(" = global::Xamarin.Forms.NameScopeExtensions.FindByName<").Append(f.Value)
                  .Append(">(this, \"").Append(f.Key).AppendLine("\");");
            sb.AppendLine("        }").AppendLine("    }");
            if (ns != null)
                sb.AppendLine("}");
            spc.AddSource(file.Class + ".xaml.g.cs", SourceText.From(sb.ToString(), Encoding.UTF8));
        }
    }
}
