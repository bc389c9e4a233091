// Stand-in for Xamarin.CommunityToolkit: SnackBarOptions, MessageOptions and DisplaySnackBarAsync.
// The snack bar is not drawn; it ends by itself (its action was not tapped). Host hook: Shown tells the device its message.
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    public class MessageOptions
    {
        public string Message { get; set; }
        public Color Foreground { get; set; }
        public Thickness Padding { get; set; }
    }

    public class SnackBarOptions
    {
        public MessageOptions MessageOptions { get; set; } = new MessageOptions();
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
        public Color BackgroundColor { get; set; }
        public Thickness CornerRadius { get; set; }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class SnackBarExtensions
    {
        public static event Action<string> Shown;

        public static Task<bool> DisplaySnackBarAsync(this VisualElement visualElement, SnackBarOptions snackBarOptions)
        {
            Shown?.Invoke(snackBarOptions?.MessageOptions?.Message);
            return Task.FromResult(false);
        }
    }
}
