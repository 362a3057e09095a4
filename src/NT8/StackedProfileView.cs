/*
 * Builds and draws a single stacked volume profile on the chart. Build clears the view and picks
 * one model item: the joined item over the last N profiles, the first item when an ago offset is
 * set and enough items exist, or otherwise the first item. It then creates that item's view.
 * Render rebuilds the text formats from the indicator's fonts, passes them to that view through
 * the render arguments, and draws it while holding the indicator's lock.
 */
namespace TelreVan.NT8
{
    using SharpDX.DirectWrite;
    using System.Linq;

    public class StackedProfileView : ChartProfilesView
    {
        public StackedProfileView(IIndicator indicator, ViewModel viewModel, IController controller) : base(indicator, viewModel, controller)
        {
        }

        public override void Build()
        {
            IModelItem2 stacked = null;

            Clear();

            var model = (StackedProfileModel)ViewModel.Model;

            // LastN is checked before the ago offset, so with both set the joined item is shown.
            if (model.LastN > 0)
            {
                stacked = model.Joined;
            }
            else if (model.IsAgo())
            {
                // The first item is taken only when there are more items than Ago; for example,
                // with Ago 2, three items show the first one and two items show nothing.
                stacked = ViewModel.Model.Count() > model.Ago ? ViewModel.Model.First() : null;
            }
            else
            {
                stacked = ViewModel.Model.Count() > 0 ? ViewModel.Model.First() : null;
            }

            if (stacked != null)
            {
                // The chosen item is marked as shown, then given a view item, and its current data
                // is pushed to it.
                stacked.HasView = true;

                CreateAddViewItem(stacked);

                OnModelItemUpdate(stacked);
            }
        }

        /// <summary>
        /// Indicator must be an mzVolumeProfile or each cast throws. The label and total formats
        /// come from the same font but differ in alignment: totals sit at the top of their area
        /// (Near) rather than centred, and left and right variants align to opposite edges.
        /// </summary>
        protected override void CreateGraphics()
        {
            tfLadderValue = ((mzVolumeProfile)Indicator).ProfileLadderValueFont.ToDirectWriteTextFormat();
            tfLadderValue.TextAlignment = TextAlignment.Leading;
            tfLadderValue.ParagraphAlignment = ParagraphAlignment.Center;

            tfLabelLeft = ((mzVolumeProfile)Indicator).ProfileLabelsFont.ToDirectWriteTextFormat();
            tfLabelLeft.TextAlignment = TextAlignment.Leading;
            tfLabelLeft.ParagraphAlignment = ParagraphAlignment.Center;

            tfLabelRight = ((mzVolumeProfile)Indicator).ProfileLabelsFont.ToDirectWriteTextFormat();
            tfLabelRight.TextAlignment = TextAlignment.Trailing;
            tfLabelRight.ParagraphAlignment = ParagraphAlignment.Center;

            tfTotalLeft = ((mzVolumeProfile)Indicator).ProfileLabelsFont.ToDirectWriteTextFormat();
            tfTotalLeft.TextAlignment = TextAlignment.Leading;
            tfTotalLeft.ParagraphAlignment = ParagraphAlignment.Near;

            tfTotalRight = ((mzVolumeProfile)Indicator).ProfileLabelsFont.ToDirectWriteTextFormat();
            tfTotalRight.TextAlignment = TextAlignment.Trailing;
            tfTotalRight.ParagraphAlignment = ParagraphAlignment.Near;

            tfTPOLetter = ((mzVolumeProfile)Indicator).TPOLetterFont.ToDirectWriteTextFormat();
            tfTPOLetter.TextAlignment = TextAlignment.Center;
            tfTPOLetter.ParagraphAlignment = ParagraphAlignment.Center;
        }

        public override void Render(RenderArgs args)
        {
            if (Views.Count > 0)
            {
                // Formats are disposed and rebuilt on every render, so font changes in the
                // settings take effect on the next draw; args must be VolumeProfileRenderArgs, or
                // the casts below throw.
                DisposeGraphics();

                CreateGraphics();

                ((VolumeProfileRenderArgs)args).tfLadderValue = tfLadderValue;
                ((VolumeProfileRenderArgs)args).tfTPOLetter = tfTPOLetter;
                ((VolumeProfileRenderArgs)args).tfLabelLeft = tfLabelLeft;
                ((VolumeProfileRenderArgs)args).tfLabelRight = tfLabelRight;
                ((VolumeProfileRenderArgs)args).tfTotalLeft = tfTotalLeft;
                ((VolumeProfileRenderArgs)args).tfTotalRight = tfTotalRight;

                PrepareRenderArgs(args);

                // Only the first view is drawn, and it is drawn inside the indicator's Sync lock,
                // so it does not run alongside other code holding the same lock.
                lock (Indicator.Sync)
                {
                    Views.First().Render(args);
                }

                // The view may put a different ladder or TPO format into the args; copying it back
                // keeps the field on the format the view ended up using.
                if (((VolumeProfileRenderArgs)args).tfLadderValue != null) { tfLadderValue = ((VolumeProfileRenderArgs)args).tfLadderValue; }
                if (((VolumeProfileRenderArgs)args).tfTPOLetter != null) { tfTPOLetter = ((VolumeProfileRenderArgs)args).tfTPOLetter; }
            }
        }
    }
}
