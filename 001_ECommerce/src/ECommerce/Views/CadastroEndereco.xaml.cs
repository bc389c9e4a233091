/*
 * A Xamarin.Forms page for registering or editing an address, bound to a view model built from the
 * given address, where null means a new one. Leaving the state picker loads that state's
 * municipalities. Typing an 8-digit postal code looks up the address and either switches to a
 * neighborhood picker or fills the neighborhood entry. Leaving that picker without a selection
 * marks it red; otherwise the chosen neighborhood goes to the view model.
 */
using eCommerce.ViewModel;
using Model;
using System;
using System.Linq;
using Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadastroEndereco : ContentPage
    {
        CadastroEnderecoViewModel cadastroEnderecoViewModel;

        public CadastroEndereco(Endereco endereco)
        {
            InitializeComponent();
            cadastroEnderecoViewModel = new CadastroEnderecoViewModel(endereco);
            BindingContext = cadastroEnderecoViewModel;

            // A non-null address means editing, so the button reads "ALTERAR"; otherwise it reads
            // "CADASTRAR".
            if (endereco != null)
                btnCadastrar.Text = "ALTERAR";
            else
                btnCadastrar.Text = "CADASTRAR";
        }

        protected override void OnAppearing()
        {
            NomeEndereco.Focus();
        }

        private async void PickerEstado_Unfocused(object sender, FocusEventArgs e)
        {
            var estado = pickerEstado.SelectedItem as Estado;

            if (estado != null)
            {
                try
                {
                    await cadastroEnderecoViewModel.FiltraListaMunicipios(estado);
                }
                catch (Exception ex)
                {
                    await Global.MessageService.ShowMessageAsync(ex.Message, "Erro");
                }
            }
        }

        private async void EntryCep_TextChanged(object sender, TextChangedEventArgs e)
        {
                    // Non-digits are stripped, so "01310-100" becomes "01310100" (length 8) and
                    // triggers the lookup; any other length does nothing.
                    var cep = Rotinas
                .RetiraCaracteresNaoNumericos(entryCep.Text);

            if (!String.IsNullOrEmpty(cep) && cep.Length == 8)
            {
                var endereco = await cadastroEnderecoViewModel.BuscaCepCorreio(cep);
                // A null lookup result leaves every field as it was.
                if (endereco is not null)
                {
                    // A null list makes this comparison false, so the address falls to the
                    // single-neighborhood branch below.
                    if (endereco.lstBairros?.Count(s => !string.IsNullOrEmpty(s)) > 0)
                    {
                        cadastroEnderecoViewModel.inCepPorBairro = true;
                        entryBairro.Text = null;
                        pickerBairro.Focus();
                    }
                    else
                    {
                        cadastroEnderecoViewModel.inCepPorBairro = false;
                        entryBairro.Text = endereco.bairro;
                        entryNumero.Focus();
                    }

                    entryLogradouro.Text = endereco.logradouro;
                }
            }
        }

        private void pickerBairro_Unfocused(object sender, FocusEventArgs e)
        {
            // With no selection, the picker turns red and the view model is not updated.
            if (pickerBairro.SelectedIndex < 0)
            {
                pickerBairro.TextColor = Color.Red;
                pickerBairro.TitleColor = Color.Red;
                return;
            }

            pickerBairro.TextColor = Color.Black;
            pickerBairro.TitleColor = Color.Black;

            cadastroEnderecoViewModel.SetaBairroPorCep(pickerBairro.SelectedItem.ToString());
        }
    }
}
