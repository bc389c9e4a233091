// Stand-in for Xamarin.Forms.Platform.Android as 004_ValvaLia uses it (Forms and ExportRendererAttribute
// sit in namespace Xamarin.Forms, as there). Nothing is drawn on this device, so renderers are never created.
using System;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { }
    }

    public static class Forms
    {
        // Nothing to set up on this device.
        public static void Init(Context activity, Bundle bundle)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        protected void LoadApplication(Application application)
        {
            Internals.DeviceHost.Start(application);
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class PickerRenderer
    {
        public PickerRenderer(Context context)
        {
        }

        public global::Android.Widget.EditText Control { get; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
        }
    }
}
