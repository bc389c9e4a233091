/*
 * Empty view model for the main tab page, with no commands or state.
 */
namespace eCommerce.ViewModel
{
    public class TabMainPageViewModel : ViewModelBase
    {
        #region Commands
        #endregion Commands

        public TabMainPageViewModel()
        {
        }
    }
}
