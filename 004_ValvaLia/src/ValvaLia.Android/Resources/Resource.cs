#pragma warning disable 1591

namespace ValvaLia.Droid {
	
	
	/// <summary>
	///  Fornece acesso a todos os recursos neste aplicativo.
	/// </summary>
	public partial class Resource {
		static Resource() {
			// Refreshes the resource ids before any Resource member is read.
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
