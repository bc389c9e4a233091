#pragma warning disable 1591

namespace ValvaLia.Droid {
	
	
	/// <summary>
	///  Fornece acesso a todos os recursos neste aplicativo.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.0.99")]
	public partial class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
