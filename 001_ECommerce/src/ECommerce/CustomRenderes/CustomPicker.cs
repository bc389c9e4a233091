using Xamarin.Forms;

namespace eCommerce.CustomRenderes
{
    // Picker com aparência própria no Android (ValvaLia.Droid.CustomRenderes.CustomPickerRenderer).
    public class CustomPicker : Picker
    {
    }
}
