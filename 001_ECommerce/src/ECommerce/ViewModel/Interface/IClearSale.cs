namespace eCommerce.ViewModel.Interface
{
    // Coleta de dados do aparelho para antifraude (Global.ClearSale); nada a fornece aqui, fica null.
    public interface IClearSale
    {
        string GenerateSessionId();
        /// <summary>
        /// Takes a session id such as one returned by GenerateSessionId.
        /// </summary>
        void CollectDeviceInformation(string sessionId);
    }
}
