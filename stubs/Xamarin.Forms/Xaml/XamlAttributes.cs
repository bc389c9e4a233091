// Stand-in for Xamarin.Forms.Xaml's attributes on XAML code-behind classes. They change nothing here: every
// XAML class is read at run time by LoadFromXaml.
using System;

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions
    {
        Compile,
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath) { }
    }
}
