/*
 * A Xamarin.Forms view whose bound FavoritosViewModel gets the guest flag and loads only on
 * request, with a draggable Frame. The fields x, y, inicioX and inicioY carry the drag origin from
 * a pan's Started event to its later Running events.
 */
using System;
using eCommerce.ViewModel;
using Util;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Favoritos : ContentView
    {
        readonly bool _IsConvidado;
        readonly eCommerce.ViewModel.FavoritosViewModel favoritosViewModel;
        public Favoritos(bool isConvidado)
        {
            
            _IsConvidado = isConvidado;
            InitializeComponent();
            favoritosViewModel = new FavoritosViewModel(_IsConvidado);
            BindingContext = favoritosViewModel;
        }

        public void ExecutaLoad()
        {
            // When Global.EcomEndereco is null, the load command is not run and the view model
            // keeps whatever it already holds.
            if(Global.EcomEndereco is not null)
            {
                favoritosViewModel.LoadCommand.Execute(null);
            }
        }
        double x, y, inicioX, inicioY;
        void PanGestureRecognizer_PanUpdated(System.Object sender, Xamarin.Forms.PanUpdatedEventArgs e)
        {
            var view = sender as Frame;
            if (view is not null)
            {
                switch (e.StatusType)
                {
                    case Xamarin.Forms.GestureStatus.Started:
                        // The origin is the frame's current translation plus the pan's starting
                        // offset, so a new drag continues from where the last one left the frame.
                        x = inicioX = view.TranslationX + e.TotalX;
                        y = inicioY = view.TranslationY + e.TotalY;
                        view.TranslateTo(x, y, 250);
                        break;
                    case Xamarin.Forms.GestureStatus.Running:
                        x = inicioX + e.TotalX;
                        y = inicioY + e.TotalY;

                        // maxX is negative because the frame may only move left of its start. With
                        // Content.Width 400, margins 10 and 10 and a frame width of 100, maxX is
                        // -280, so x stays in [-280, 0].
                        double maxX = -(Content.Width - view.Margin.Left - view.Margin.Right - view.Width);
                        // y is held in [0, maxY], so the frame moves only downward and stays
                        // inside the content's height.
                        double maxY = Content.Height - view.Margin.Top - view.Margin.Bottom - view.Height;

                        if (x > 0)
                        {
                            x = 0;
                        }

                        if (x < maxX)
                        {
                            x = maxX;
                        }

                        if (y < 0)
                        {
                            y = 0;
                        }
                        if (y > maxY)
                        {
                            y = maxY;
                        }
                        view.TranslateTo(x, y, 250);
                        break;
                }
            }
        }
    }
}
