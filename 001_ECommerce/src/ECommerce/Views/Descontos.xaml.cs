/*
 * Shows the user's discount situation on a page. The constructor creates one view model and binds
 * it to the page. Each time the page appears, it awaits the view model's load and casts the
 * returned integer to the discount-situation enum. It stores that value in a field and passes it
 * to TrataControles, which sets the header message and shows only the panels for that situation.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Model;
using eCommerce.ViewModel;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Descontos : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and reused on every appearance, so the loaded state
        /// lives in this single instance.
        /// </summary>
        DescontosViewModel descontosViewModel;

        public Descontos()
        {
            InitializeComponent();

            descontosViewModel = new DescontosViewModel();

            // Binding before any load lets the XAML bindings pick up values the view model sets
            // later.
            this.BindingContext = descontosViewModel;

        }

        /// <summary>
        /// Holds the situation last shown and is overwritten on each appearance.
        /// </summary>
        Model.Descontos.SituacaoDesconto sitDesc;
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            base.OnAppearing();

            int resultado = await descontosViewModel.ExecuteLoadCommand();

            // The cast does no range check, so a value with no named member still reaches
            // TrataControles and falls to the default case.
            sitDesc = (Model.Descontos.SituacaoDesconto)resultado;

            TrataControles(sitDesc);
        }

        private void TrataControles(Model.Descontos.SituacaoDesconto resultado)
        {
            layoutHeader.IsVisible = true;

            // Relies on the enum's numeric order: any situation above nenhum counts as having
            // active discounts, which shows lblmsg2.
            if (resultado > Model.Descontos.SituacaoDesconto.nenhum)
            {
                lblmsg2.IsVisible = true;
                lblmsg.Text = "Você possui descontos ativos";
            }
            else
            {
                lblmsg2.IsVisible = false;
                lblmsg.Text = "Você ainda não possui descontos ativos";
            }
            // Hides every optional panel first, so panels from an earlier appearance don't stay
            // visible; each case then turns on only its own set.
            frameDescontoFixo.IsVisible = gridPercentual.IsVisible = gridValor.IsVisible = lblmsg3.IsVisible = boxview.IsVisible = false;
            //resultado == 0 trata o que acontece qu ausuario nao possui nenhum desconto
            switch (resultado)
            {
                case Model.Descontos.SituacaoDesconto.ValorFixo:
                    frameDescontoFixo.IsVisible = true;
                    break;
                case Model.Descontos.SituacaoDesconto.Percentual:
                    gridPercentual.IsVisible = true;

                    break;
                // In every case, gridValor is shown together with lblmsg3 and boxview.
                case Model.Descontos.SituacaoDesconto.Ativo:
                    gridValor.IsVisible = true;
                    lblmsg3.IsVisible = true;
                    boxview.IsVisible = true;
                    break;
                case Model.Descontos.SituacaoDesconto.ValorFixoPercentual:
                    frameDescontoFixo.IsVisible = true;
                    gridPercentual.IsVisible = true;

                    break;
                case Model.Descontos.SituacaoDesconto.ValorFixoValor:
                    frameDescontoFixo.IsVisible = true;
                    gridValor.IsVisible = true;
                    lblmsg3.IsVisible = true;
                    boxview.IsVisible = true;
                    break;
                case Model.Descontos.SituacaoDesconto.PercentualValor:
                    gridPercentual.IsVisible = true;
                    gridValor.IsVisible = true;
                    lblmsg3.IsVisible = true;
                    boxview.IsVisible = true;
                    break;
                case Model.Descontos.SituacaoDesconto.Total:
                    frameDescontoFixo.IsVisible = true;
                    gridPercentual.IsVisible = true;
                    gridValor.IsVisible = true;
                    lblmsg3.IsVisible = true;
                    boxview.IsVisible = true;
                    break;
                // nenhum and unmatched values leave every optional panel hidden.
                default:
                    break;
            }
        }
    }
}
