/*
 * Marker contract that MainActivity registers with the Forms DependencyService.
 */
namespace eCommerce.ViewModel.Interface
{
    public interface IAppVersionAndBuild
    {
    }
}
