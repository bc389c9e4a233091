/*
 * Content view that, when tapped, shows a "Kits Festivos" message through the shared global
 * message service.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Model;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KitsFestivos : ContentView
    {
        public KitsFestivos()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Async void fits the event handler signature, so callers cannot await the message.
        /// </summary>
        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            await Global.MessageService.ShowMessageAsync("Kits Festivos","KF");
        }
    }
}
