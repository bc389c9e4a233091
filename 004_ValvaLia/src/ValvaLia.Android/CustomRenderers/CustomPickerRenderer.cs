/*
 * Android picker renderer that centres the native control's content, removes its padding and, on
 * Lollipop and later, tints its background transparent.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;


namespace ValvaLia.Droid.CustomRenderes
{
    public class CustomPickerRenderer : PickerRenderer
    {

        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (base.Control != null)
            {
                Control.Gravity = Android.Views.GravityFlags.Center;
                Control.SetPadding(0, 0, 0, 0);

                // The tint is set only when a picker is first attached, not when one element
                // replaces another or the element is detached.
                if (e.OldElement == null && e.NewElement != null)
                {
                    // BackgroundTintList exists only from API 21, so older versions keep the
                    // default background.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                        Control.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Transparent);
                }
            }
        }
    }
}
