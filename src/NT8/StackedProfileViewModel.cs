/*
 * Ties a stacked profile model and its view together for one slot, and rebuilds them when a
 * property marked for stacked profiles changes.
 */
namespace TelreVan.NT8
{
    using System.ComponentModel;

    public class StackedProfileViewModel : ViewModel
    {
        public StackedProfileViewModel(IIndicator indicator, IController controller, Data data, int slot)
        {
            Model = new StackedProfileModel(indicator, this, data, slot);
            View = new StackedProfileView(indicator, this, controller);
        }

        public override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The model and the view see the change first, so Build works on updated state; sender
            // must not be null, because its type is read below.
            Model.OnPropertyChanged(sender, e);

            View.OnPropertyChanged(sender, e);

            var attr = TelreVan.Model.GetModelAttribute(sender.GetType(), e.PropertyName);

            if (attr != null && attr.Profile.HasFlag(ProfileModelAttribute.Stacked))
            {
                Build();
            }
        }
    }
}
