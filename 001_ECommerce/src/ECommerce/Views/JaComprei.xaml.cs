/*
 * Shows a content view bound to a view model built from a guest flag, and lets the user drag a
 * Frame around it. ExecutaLoad runs the view model's load command on demand. The pan handler
 * captures the frame's starting offset, moves it while the finger moves, and on release clamps the
 * last position into the content area.
 */
using eCommerce.ViewModel;
using Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JaComprei : ContentView
    {
        readonly JaCompreiViewModel jaCompreiViewModel;
        private readonly bool _IsConvidado;
        
        public JaComprei(bool isConvidado)
        {
            _IsConvidado = isConvidado;
            InitializeComponent();

            jaCompreiViewModel = new JaCompreiViewModel(_IsConvidado);
            BindingContext = jaCompreiViewModel;
        }
        public void ExecutaLoad()
        {
            // Loading is skipped entirely while no global address is set.
            if (Global.EcomEndereco != null)
            {
                jaCompreiViewModel.LoadCommand.Execute(null);
            }
        }

        double x;
        double y;
        double inicioX;
        double inicioY;

        private void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (!(sender is Frame animateFrame))
                return;

            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    {
                        // The starting translation is stored because TotalX/TotalY are offsets
                        // from the gesture start, not absolute positions.
                        inicioX = animateFrame.TranslationX;
                        inicioY = animateFrame.TranslationY;
                    }
                    break;
                case GestureStatus.Running:
                    {
                        x = inicioX + e.TotalX;
                        y = inicioY + e.TotalY;

                        animateFrame.TranslateTo(x, y);
                    }
                    break;
                case GestureStatus.Completed:
                    {
                        // The frame may only move left and down from its origin. For example,
                        // content width 400, margins 10 and 10, and frame width 100 give -280, so
                        // x is kept within -280..0.
                        var leftConstraint = -(Content.Width - animateFrame.Margin.Left - animateFrame.Margin.Right - animateFrame.Width);
                        var downConstraint = Content.Height - animateFrame.Margin.Top - animateFrame.Margin.Bottom - animateFrame.Height;

                        if (x > 0)
                            x = 0;

                        if (x < leftConstraint)
                            x = leftConstraint;

                        if (y < 0)
                            y = 0;

                        if (y > downConstraint)
                            y = downConstraint;

                        animateFrame.TranslateTo(x, y);
                    }
                    break;
            }
        }
    }
}
