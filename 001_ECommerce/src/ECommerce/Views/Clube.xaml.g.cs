using Xamarin.Forms;
namespace eCommerce.Views {
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\Clube.xaml")]
    public partial class Clube : global::Xamarin.Forms.ContentPage {
        
        [global::System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.ContentPage pageClube;
        
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::eCommerce.Views.Clube));
            this.pageClube = this.FindByName<global::Xamarin.Forms.ContentPage>("pageClube");
        }
    }
}
