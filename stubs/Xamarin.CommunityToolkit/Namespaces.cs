// Stand-in for Xamarin.CommunityToolkit: namespaces the app imports without using a member; one type keeps each one in being.
namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>
    /// Empty here, unlike the toolkit's ObservableObject, which implements INotifyPropertyChanged.
    /// </summary>
    public abstract class ObservableObject { }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    public class LocalizedString { }
}

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class EventToCommandBehavior : Xamarin.Forms.Behavior<Xamarin.Forms.VisualElement> { }
}
