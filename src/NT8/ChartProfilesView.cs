/*
 * Builds and owns the DirectWrite text formats used to draw chart volume profiles, creates one
 * ProfileViewItem per model item, and hands the formats to those items through
 * VolumeProfileRenderArgs. Formats are created at construction and rebuilt at the start of each
 * Render from the indicator's current fonts, then placed in the args before base.Render draws the
 * items. After the pass the view adopts any ladder or TPO-letter format an item left in the args,
 * so the view and its items share these objects and must agree on which side frees each one.
 */
namespace TelreVan.NT8
{
    using NinjaTrader.Gui.Tools;
    using NinjaTrader.Input;
    using SharpDX.Direct2D1;
    using SharpDX.DirectWrite;
    using System.Windows.Media;

    public class ChartProfilesView : ProfilesViewBase
    {
        public SimpleFont ButtonsFont { get; private set; }
        public TextFormat tfControlButton { get; set; }
        public TextFormat tfLadderValue { get; set; }
        public TextFormat tfLabelLeft { get; set; }
        public TextFormat tfLabelRight { get; set; }
        public TextFormat tfTotalLeft { get; set; }
        public TextFormat tfTotalRight { get; set; }
        public TextFormat tfTPOLetter { get; set; }

        public ChartProfilesView(IIndicator indicator, ViewModel viewModel, IController controller) : base(indicator, viewModel, controller)
        {
            CreateGraphics();
        }

        public override void Dispose()
        {
            DisposeGraphics();
        }

        public override IViewItem CreateAddViewItem(IModelItem2 modelItem)
        {
            base.CreateAddViewItem(modelItem);
            // The model is cast to ChartProfilesModel to read its Slot, so this view works only
            // with that model type; the new item is registered in Views after the base call has
            // run.
            var viewItem = new ProfileViewItem(Indicator, this, modelItem, ((ChartProfilesModel)ViewModel.Model).Slot);
            Views.Add(viewItem);
            return viewItem;
        }
        protected override void CreateGraphics()
        {
            // Button text uses a fixed Arial 9 font rather than an indicator setting; every other
            // format is built from mzVolumeProfile fonts, so Indicator must be that type or the
            // casts below throw.
            ButtonsFont = new SimpleFont { Family = new System.Windows.Media.FontFamily("Arial"), Size = 9 };

            tfControlButton = ButtonsFont.ToDirectWriteTextFormat();
            tfControlButton.TextAlignment = TextAlignment.Leading;
            tfControlButton.ParagraphAlignment = ParagraphAlignment.Center;

            tfLadderValue = ((mzVolumeProfile)Indicator).ProfileLadderValueFont.ToDirectWriteTextFormat();
            tfLadderValue.TextAlignment = TextAlignment.Leading;
            tfLadderValue.ParagraphAlignment = ParagraphAlignment.Center;

            tfLabelLeft = ((mzVolumeProfile)Indicator).ProfileLabelsFont.ToDirectWriteTextFormat();
            tfLabelLeft.TextAlignment = TextAlignment.Leading;
            tfLabelLeft.ParagraphAlignment = ParagraphAlignment.Center;

            tfLabelRight = ((mzVolumeProfile)Indicator).ProfileLabelsFont.ToDirectWriteTextFormat();
            tfLabelRight.TextAlignment = TextAlignment.Trailing;
            tfLabelRight.ParagraphAlignment = ParagraphAlignment.Center;

            // Totals share the labels font but use Near paragraph alignment, which pins the text
            // to the top of its layout box, while the label formats center it vertically.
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
        protected override void DisposeGraphics()
        {
            // The null-conditional calls skip any format that was never created.
            tfControlButton?.Dispose();
            tfLadderValue?.Dispose();
            tfLabelLeft?.Dispose();
            tfLabelRight?.Dispose();
            tfTotalLeft?.Dispose();
            tfTotalRight?.Dispose();
            tfTPOLetter?.Dispose();
        }
        public override void PrepareRenderArgs(RenderArgs args)
        {
            var vpArgs = (VolumeProfileRenderArgs)args;

            // Both first-render flags are reset to true before every pass; the cast throws if the
            // args are not a VolumeProfileRenderArgs.
            vpArgs.IsFirstTPORender = true;
            vpArgs.IsFirstVPRender = true;
        }
        public override void Render(RenderArgs args)
        {
            // Recreating every format on each render picks up any font change made on the
            // indicator since the last pass, at the cost of new DirectWrite objects per frame.
            DisposeGraphics();
            CreateGraphics();

            var vpArgs = (VolumeProfileRenderArgs)args;
            vpArgs.tfLadderValue = tfLadderValue;
            vpArgs.tfLabelLeft = tfLabelLeft;
            vpArgs.tfLabelRight = tfLabelRight;
            vpArgs.tfTotalLeft = tfTotalLeft;
            vpArgs.tfTotalRight = tfTotalRight;
            vpArgs.tfControlButton = tfControlButton;

            base.Render(args);

            // After the pass, formats that items placed in the args replace the view's own. An item
            // frees the ladder format it replaces in the args; the letter format is not in the args,
            // so it is freed here. The held one is freed by the next render's DisposeGraphics.
            if (vpArgs.tfLadderValue != null)
            {
                tfLadderValue = vpArgs.tfLadderValue;
            }
            if (vpArgs.tfTPOLetter != null)
            {
                // When an item hands back the view's own letter format, it is kept rather than
                // freed, so tfTPOLetter is not left pointing at a disposed object.
                if (!ReferenceEquals(vpArgs.tfTPOLetter, tfTPOLetter)) tfTPOLetter?.Dispose();
                tfTPOLetter = vpArgs.tfTPOLetter;
            }
        }
    }
}
