/*
 * Shows offers in a Xamarin.Forms view bound to an OfertasViewModel built with the guest flag.
 * Loading is not automatic: ExecutaLoad must be called, and it runs the view model's LoadCommand
 * only once Global.EcomEndereco is set. A pan gesture lets the user drag a Frame freely, then
 * clamps it inside the view's content when the drag ends.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ofertas : ContentView
    {
        bool _IsConvidado;

        eCommerce.ViewModel.OfertasViewModel ofertasPraVoceViewModel;


        /// <summary>
        /// x and y keep the last target from Running so that Completed can clamp it.
        /// </summary>
        double x, y, inicioX, inicioY;


        public Ofertas(bool isConvidado)
        {
            _IsConvidado = isConvidado;

            InitializeComponent();

            ofertasPraVoceViewModel = new eCommerce.ViewModel.OfertasViewModel(_IsConvidado);

            BindingContext = ofertasPraVoceViewModel;


        }
        public void ExecutaLoad()
        {
            if (Global.EcomEndereco != null)
            {
                ofertasPraVoceViewModel.LoadCommand.Execute(null);
            }
        }

        private void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Only Frames can be dragged; any other sender is ignored.
            var view = sender as Frame;
            if (view == null)
                return;

            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    inicioX = view.TranslationX;
                    inicioY = view.TranslationY;
                    break;

                case GestureStatus.Running:
                    x = inicioX + e.TotalX;
                    y = inicioY + e.TotalY;

                    view.TranslateTo(x, y);
                    break;

                case GestureStatus.Completed:
                    // Limits are negative, so the frame moves only leftward. For example, content
                    // width 400, margins 10 and 10, frame width 100 gives -280, so x = -300
                    // becomes -280.
                    var maxTranslationX = -(Content.Width - view.Margin.Left - view.Margin.Right - view.Width);

                    // Vertical travel runs from 0 down to this value.
                    var maxTranslationY = Content.Height - view.Margin.Top - view.Margin.Bottom - view.Height;



                    //if the the x > 0 the will push out the screen, this code fix this
                    if (x > 0)
                    {
                        x = 0;
                    }
                    if (x < maxTranslationX)
                    {
                        x = maxTranslationX;
                    }

                    if (y < 0)
                    {
                        y = 0;
                    }
                    if (y > maxTranslationY)
                    {
                        y = maxTranslationY;
                    }

                    // Animates the frame to its clamped position.
                    view.TranslateTo(x, y);

                    break;
            }
        }

    }
}
