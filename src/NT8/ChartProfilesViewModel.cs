/*
 * Wires a ChartProfilesModel and a ChartProfilesView to one indicator and reacts to setting
 * changes marked for charts, either refreshing custom profiles in place or rebuilding all of them.
 */
namespace TelreVan.NT8
{
    using System.ComponentModel;
    using NinjaTrader.Gui.NinjaScript;
    using SharpDX.Direct2D1;
    using NinjaTrader.Gui.Tools;

    public class ChartProfilesViewModel : ViewModel
    {
        public ChartProfilesViewModel(IIndicator indicator, IController controller)
        {
            Model = new ChartProfilesModel(indicator, this, -1);
            View = new ChartProfilesView(indicator, this, controller);
        }

        public IVolumeProfile AddItem()
        {
            // The as-cast yields null if the item the model creates is not an IVolumeProfile.
            return Model.AddItem(null, ChartProfilesModel.CREATE_VIEW) as IVolumeProfile;
        }

        ProfileCreation previousCreation;
        public override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Creation is read before the base handler runs, so the check below compares it with
            // the value seen afterwards.
            previousCreation = ((ChartProfilesModel)Model).Creation;

            base.OnPropertyChanged(sender, e);

            // A property without a model attribute or without the Chart flag triggers no refresh.
            var ma = TelreVan.Model.GetModelAttribute(sender.GetType(), e.PropertyName);
            if (ma != null && ma.Profile.HasFlag(ProfileModelAttribute.Chart))
            {
                // Custom profiles are kept when Creation stays Custom: each is re-assigned its
                // range, which rebuilds what the setting feeds (VWAP, TPO letters, IB). Any other
                // combination rebuilds the profiles completely.
                if (((ChartProfilesModel)Model).Creation == ProfileCreation.Custom && previousCreation == ProfileCreation.Custom)
                {
                    foreach (Profile2 profile in Model)
                        profile.AssignRangeUI(profile.BeginBarIdx, profile.EndBarIdx);
                    // Recomputed once after every range is reassigned, so the aggregate attributes
                    // reflect all refreshed profiles.
                    Model.CalculateOptimizedAndOverallAttributes();
                }
                else
                {
                    Build();
                }
            }
        }
    }
}
