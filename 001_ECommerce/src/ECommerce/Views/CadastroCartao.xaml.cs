/*
 * Code-behind for a card-entry page: it binds a new view model and mirrors each typed value into a
 * preview label, falling back to placeholder text when the entry is empty. It also hides the back
 * button when the number section becomes visible and shows it when the name or expiry section
 * does.
 */
using eCommerce.ViewModel;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eCommerce.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CadastroCartao : ContentPage
    {
        CadastroCartaoViewModel cadastroCartaoViewModel;
        public CadastroCartao()
        {
			InitializeComponent ();

            cadastroCartaoViewModel = new CadastroCartaoViewModel();

            this.BindingContext = cadastroCartaoViewModel;
        }

        private void entryNumero_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A null event or empty text both restore the placeholder, so clearing the entry
            // resets the preview.
            if (String.IsNullOrEmpty(e?.NewTextValue))
            {
                lbNumeroValue.Text = "XXXX XXXX XXXX XXXX";
                return;
            }
            lbNumeroValue.Text = e.NewTextValue;
        }

        private void entryNome_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(e?.NewTextValue))
            {
                lbNomeValue.Text = "NOME";
                return;
            }
            // The name preview is uppercased, so typing "ana" shows "ANA".
            lbNomeValue.Text = e.NewTextValue.ToUpper();
        }

        private void entryValidade_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(e?.NewTextValue))
            {
                lbValidadeValue.Text = "MM/YY";
                return;
            }
            lbValidadeValue.Text = e.NewTextValue;
        }

        private void StackLayoutNumero_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // PropertyChanged fires for every property, so only a change to IsVisible that leaves
            // the layout visible toggles the button. The cast assumes the handler is attached to a
            // StackLayout.
            if (e.PropertyName.Equals("IsVisible") && ((StackLayout)sender).IsVisible)
            {
                btnVoltar.IsVisible = false;
            }
        }

        private void StackLayoutNome_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsVisible") && ((StackLayout)sender).IsVisible)
            {
                btnVoltar.IsVisible = true;
            }
        }

        private void StackLayoutValidade_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsVisible") && ((StackLayout)sender).IsVisible)
            {
                btnVoltar.IsVisible = true;
            }
        }
    }
}
