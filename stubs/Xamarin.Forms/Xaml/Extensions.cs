// Stand-in for Xamarin.Forms.Xaml's run-time loader: LoadFromXaml, called by the InitializeComponent() that the
// XAML build step (Build/) writes, finds the x:Class's embedded .xaml and builds it onto the given object.
using System;
using System.Xml;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            XamlLoader.Load(view, callingType);
            return view;
        }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, IXmlLineInfo xmlInfo, Exception innerException = null)
            : base(xmlInfo != null && xmlInfo.HasLineInfo() ? $"{message} (line {xmlInfo.LineNumber}, column {xmlInfo.LinePosition})" : message, innerException) { }
    }
}
