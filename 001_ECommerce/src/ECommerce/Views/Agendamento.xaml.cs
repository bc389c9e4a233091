/*
 * Builds an AgendamentoViewModel from the order it is given, makes it the binding context and runs
 * its load command each time the page appears. Taps, radio and checkbox changes and picker focus
 * changes are turned into view-model values such as the current payment, current delivery, change
 * amount and discount use, and the chosen grid or frame is highlighted. Two fields remember the
 * last highlighted grid and picker so the previous one can be reset. On iOS, handlers subscribed
 * in OnAppearing and removed in OnDisappearing lift the content while the change entry has focus;
 * removing them keeps repeated appearances from stacking duplicate handlers.
 */
using eCommerce.CustomRenderes;
using Util;
using eCommerce.ViewModel;
using System;
using System.Globalization;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Agendamento : ContentPage
    {
        /// <summary>
        /// Created once per page instance; every handler below reads or writes this same view
        /// model.
        /// </summary>
        readonly AgendamentoViewModel agendamentoViewModel;

        public Agendamento(Model.EcomPedido carrinho)
        {
            InitializeComponent();
            // Selection starts enabled; the payment radio handler later switches it between Single
            // and None.
            collectionView.SelectionMode = SelectionMode.Single;
            agendamentoViewModel = new AgendamentoViewModel(carrinho);
            BindingContext = agendamentoViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                entryTroco.Focused += InputFocused;
                entryTroco.Unfocused += InputUnfocused;
            }
            // Runs on every appearance, not only the first, so coming back to the page loads the
            // data again.
            agendamentoViewModel.LoadCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                entryTroco.Focused -= InputFocused;
                entryTroco.Unfocused -= InputUnfocused;
            }
        }


        private void RadioButtonPagamento_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // With the radio unchecked, None keeps card items from being selected.
            collectionView.SelectionMode = e.Value ? SelectionMode.Single : SelectionMode.None;

            if (RadioButtonPagamento.IsChecked)
            {
                FrameMeusCartoes.IsVisible = true;
                // PagamentoTemPix ends up true only when the radio is checked and PagamentoPix
                // exists.
                agendamentoViewModel.PagamentoTemPix = agendamentoViewModel.PagamentoPix != null ? true : false;
            }
            else
            {
                FrameMeusCartoes.IsVisible = false;
                agendamentoViewModel.PagamentoTemPix = false;
            }

            agendamentoViewModel.FiltrarListaDePagamentos(e.Value);
        }

        private void EntryCodSeg_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Assigning Text fires this handler again; the second pass finds only digits and
            // assigns the same text, which ends the cycle.
            entryCodSeg.Text = Rotinas.RetiraCaracteresNaoNumericos(entryCodSeg.Text);
        }

        private void EntryTroco_TextChanged(object sender, TextChangedEventArgs e)
        {
            // O texto é lido como o binding do campo o lê em VlTroco (ponto decimal), e um valor igual não é gravado de novo,
            // o que trocaria o texto que está sendo digitado (ex.: "150.") pelo valor sem o separador.
            if (decimal.TryParse(entryTroco.Text, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal valor) && valor != agendamentoViewModel.VlTroco)
            {
                // Text that fails to parse, such as an empty field, leaves VlTroco at its previous
                // value.
                agendamentoViewModel.VlTroco = valor;
            }
        }

        /// <summary>
        /// Last tapped payment grid, kept so that only one grid is highlighted at a time.
        /// </summary>
        Grid UltimaGrid;
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var tapped = (TappedEventArgs)e;
            // The tap parameter is cast with as, so a parameter that is not an EcomPgto sets
            // PagamentoAtual to null.
            agendamentoViewModel.PagamentoAtual = tapped.Parameter as Model.EcomPgto;

            if (UltimaGrid != null)
            {
                UltimaGrid.BackgroundColor = Color.Transparent;
            }

            var GridAtual = sender as Grid;
            GridAtual.BackgroundColor = Color.LightGray;
            UltimaGrid = GridAtual;
        }

        /// <summary>
        /// Last picker whose delivery choice was taken, so its selection and frame can be cleared
        /// when another picker is used.
        /// </summary>
        Picker UltimoPicker;
        private void CustomPicker_Unfocused(object sender, FocusEventArgs e)
        {
            var picker = sender as Picker;

            if (picker != null)
            {
                // The choice is read when the picker loses focus; an empty selection is ignored
                // and keeps the previous EntregaAtual.
                var pickerEntidade = picker.SelectedItem as Model.EcomEntrega;
                if (pickerEntidade != null)
                {
                    agendamentoViewModel.EntregaAtual = pickerEntidade;

                    // Moving to a different picker clears the old one's selection and resets its
                    // frame to white, so only one delivery option looks selected.
                    if (UltimoPicker != null && UltimoPicker != picker)
                    {
                        UltimoPicker.SelectedItem = null;

                        // The frame is looked for three parents up; if that ancestor is not a
                        // Frame, no colour changes.
                        var ultimoFrame = UltimoPicker.Parent.Parent.Parent as Frame;
                        if (ultimoFrame != null)
                        {
                            ultimoFrame.BackgroundColor = Color.White;
                        }
                    }

                    var frame = picker.Parent.Parent.Parent as Frame;
                    if (frame != null)
                    {
                        frame.BackgroundColor = Color.LightGray;
                    }

                    UltimoPicker = picker;
                }

            }
        }

        /// <summary>
        /// Only CustomPickers that sit directly inside a Grid child of the tapped stack are
        /// focused, which opens them.
        /// </summary>
        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            var stack = sender as StackLayout;
            if (stack != null)
            {
                foreach (var item in stack.Children)
                {
                    if (item is Grid grid)
                    {
                        foreach (var sub in grid.Children)
                        {
                            if (sub is CustomPicker picker)
                            {
                                picker.Focus();
                            }
                        }
                    }
                }
            }
        }




        void InputFocused(object sender, EventArgs args)
        {
            // Moves the content up by 270 units over 250 ms, keeping width and height, so the
            // keyboard does not cover the change entry.
            Content.LayoutTo(new Rectangle(0, -270, Content.Bounds.Width, Content.Bounds.Height), 250, null);
        }

        void InputUnfocused(object sender, EventArgs args)
        {
            // Returns the content to its original position over the same 250 ms.
            Content.LayoutTo(new Rectangle(0, 0, Content.Bounds.Width, Content.Bounds.Height), 250, null);
        }

        /// <summary>
        /// Same search as the stack tap, starting from a tapped Frame instead.
        /// </summary>
        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            var frame = sender as Frame;
            if (frame != null)
            {
                foreach (var item in frame.Children)
                {
                    if (item is Grid grid)
                    {
                        foreach (var sub in grid.Children)
                        {
                            if (sub is CustomPicker picker)
                            {
                                picker.Focus();
                            }
                        }
                    }
                }
            }
        }

        private void chkUtilizaDescontoValor_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            agendamentoViewModel.UtilizaDescontoValor(chkUtilizaDescontoValor.IsChecked);
        }

        private void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            // Clears the card selection so that Pix becomes the only current payment.
            collectionView.SelectedItem = null;
            agendamentoViewModel.PagamentoAtual = agendamentoViewModel.PagamentoPix;
        }
    }
}
