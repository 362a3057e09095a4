using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace TelreVan
{
	/// <summary>
	/// The platform-independent part of a drawn profile: it keeps the profile's display settings,
	/// lays the profile out (bounds, ladder area, TPO cells, control buttons) and calls the drawing
	/// hooks that the platform subclass implements. StackedSlot -1 is a profile on the chart; 0 and
	/// up is a stacked profile in the right margin, whose settings come from the Stacked* arrays.
	/// </summary>
	public abstract class ProfileViewItemBase : VisualBase, IViewItem
	{
		public const byte MIN_ALPHA = 30;
		public const byte MAX_ALPHA = 255;
		public const int BUTTON_SIZE = 8;

		public View View { get; private set; }
		public IModelItem2 ModelItem { get; private set; }
		public int StackedSlot { get; private set; }

		public ProfileCreation ProfileCreation { get; set; }
		public ProfileMode ProfileMode { get; set; }
		public ProfilePosition ProfilePosition { get; set; }
		public ProfilePresentation ProfilePresentation { get; set; }
		public LevelMode POCMode { get; set; }
		public LevelMode VAHMode { get; set; }
		public LevelMode VALMode { get; set; }
		public VWAPMode VWAPMode { get; set; }
		public ProfilePosition TPOPosition { get; set; }

		/// <summary>
		/// The whole profile: its bars across, its price range down.
		/// </summary>
		public new RectangleF Bounds
		{
			get { return base.Bounds is RectangleF ? (RectangleF)base.Bounds : RectangleF.Empty; }
			set { base.Bounds = value; }
		}

		/// <summary>
		/// The part of Bounds the ladders grow in, on the ProfilePosition side.
		/// </summary>
		public RectangleF VPLaddersBounds { get; protected set; }

		public RectangleF DeleteButtonBounds { get; protected set; }
		public RectangleF ResizeButtonLeftBounds { get; protected set; }
		public RectangleF ResizeButtonRightBounds { get; protected set; }
		public RectangleF ModeButtonBounds { get; protected set; }
		public RectangleF PositionButtonBounds { get; protected set; }
		public RectangleF ViewButtonBounds { get; protected set; }
		public RectangleF ShowVWAPButtonBounds { get; protected set; }
		public RectangleF ShowPOCButtonBounds { get; protected set; }
		public RectangleF ShowVAHVALButtonBounds { get; protected set; }

		/// <summary>
		/// Bars last given by AssignRange, used to place a profile that has no data yet.
		/// </summary>
		private int assignedBeginBarIdx = -1;
		private int assignedEndBarIdx = -1;

		protected ProfileViewItemBase(IIndicator indicator, View view, IModelItem2 modelItem, int stackedSlot)
			: base(indicator, null)
		{
			View = view;
			ModelItem = modelItem;
			StackedSlot = stackedSlot;
			Bounds = RectangleF.Empty;
			ProfileCreation = ((ChartProfilesModel)modelItem.Model).Creation;
			SetProfileViewAttributes(true);
		}

		#region Drawing hooks

		protected abstract void RenderEpmtyProfile(RenderArgs e);
		protected abstract void RenderBorder(RenderArgs e);
		protected abstract void RenderBackground(RenderArgs e);
		protected abstract void RenderVolumeDeltaContour(VolumeProfileBaseRenderArgs e, float pixelsPerContract, ProfilePosition align);
		protected abstract void RenderBuySellAreaContour(VolumeProfileBaseRenderArgs e, float pixelsPerContract, ProfilePosition align);
		protected abstract void RenderVolumeDeltaArea(VolumeProfileBaseRenderArgs e, float pixelsPerContract, ProfilePosition align);
		protected abstract void RenderLevel(RenderArgs e, double price, long volume, long delta, LevelMode levelMode, string label, LevelType levelType, float levelRight);
		protected abstract void RenderVolumeDeltaItem(RenderArgs e, double price, long value, RectangleF bounds);
		protected abstract void RenderTPORow(RenderArgs e, double price, RectangleF bounds);
		protected abstract void RenderTPOSplit(RenderArgs e, TPOPeriod split, RectangleF bounds);
		protected abstract void RenderTPO_VA_POC(VolumeProfileBaseRenderArgs e, RectangleF bounds, float tpoCellWidth);
		protected abstract void RenderTPO_IB(RenderArgs e);
		protected abstract void AutoscaleTextFormatsVP(RenderArgs e, RectangleF profileLaddersBounds);
		protected abstract void AutoscaleTextFormatsTPO(RenderArgs e, ref float tpoCellMaxWidth, float tpoCellHeight);
		protected abstract float GetTPOCellMinWidth(RenderArgs e);
		protected abstract void RenderItemValue(VolumeProfileBaseRenderArgs e, string value, RectangleF bounds, ProfilePosition valuePosition);
		protected abstract void RenderBuySellItem(RenderArgs e, TradeSide side, long value, RectangleF bounds);
		protected abstract void RenderDeltaItem(RenderArgs e, long delta, RectangleF bounds, bool overlay);
		protected abstract void RenderItemBounds(RenderArgs e, RectangleF bounds);
		protected abstract void RenderDevelopingSeries(RenderArgs e, ProfileLevelType levelType, RectangleF bounds, int endBarIdx);
		protected abstract void RenderDynamicVWAP(RenderArgs e);
		protected abstract void RenderDeviation(RenderArgs e, int sigma, DeviationType deviationType);
		protected abstract void RenderControlButtons(RenderArgs e);
		protected abstract void DrawControlButton(RenderArgs e, string caption, ref RectangleF bounds, RectangleF prevBounds);
		protected abstract void RenderStatistics(RenderArgs e);
		protected abstract void RenderStackedLegend(RenderArgs e, RectangleF profileLaddersBounds);
		protected abstract string GetLabelString(double value, string abbr, string delim);

		#endregion

		#region IViewItem

		/// <summary>
		/// Forgets the layout; the next render lays the profile out again.
		/// </summary>
		public void Reset()
		{
			Bounds = RectangleF.Empty;
			VPLaddersBounds = RectangleF.Empty;
		}

		/// <summary>
		/// Gives the profile the bars between two chart x positions (the mouse range of a custom
		/// profile). The right end never goes past the current bar.
		/// </summary>
		public void AssignRange(float left, float right)
		{
			assignedBeginBarIdx = Indicator.GetBarIdxByX(left);
			assignedEndBarIdx = Math.Min(Indicator.GetBarIdxByX(right), Indicator.__CurrentBar);
			if (((Profile2)ModelItem).AssignRangeUI(assignedBeginBarIdx, assignedEndBarIdx))
				View.OnModelItemUpdate(ModelItem);
		}

		/// <summary>
		/// Removes the profile from its view and its model.
		/// </summary>
		public void Delete()
		{
			View.RemoveItem(this);
		}

		#endregion

		/// <summary>
		/// Takes the display settings from the indicator: the chart ones for a chart profile, the
		/// slot's Stacked* ones for a stacked profile. A custom profile with unique settings keeps
		/// its own unless it is the selected one, whose control buttons write to the indicator.
		/// </summary>
		public void SetProfileViewAttributes(bool selected)
		{
			IVolumeProfileIndicator indicator = (IVolumeProfileIndicator)Indicator;
			if (!selected && ProfileCreation == ProfileCreation.Custom && indicator.CustomProfileUniqueSettings)
				return;
			if (StackedSlot == -1)
			{
				ProfileMode = indicator.ProfileMode;
				ProfilePresentation = indicator.ProfilePresentation;
				POCMode = indicator.POCMode;
				VAHMode = VALMode = indicator.VAHVALMode;
				VWAPMode = indicator.VWAPMode;
			}
			else
			{
				ProfileMode = indicator.StackedProfileMode[StackedSlot];
				ProfilePresentation = indicator.StackedProfilePresentation[StackedSlot];
				POCMode = VAHMode = VALMode = indicator.StackedPOCVAHVALMode[StackedSlot];
				// The stacked models compute no VWAP.
				VWAPMode = VWAPMode.None;
			}
			ProfilePosition = indicator.ProfilePosition;
			TPOPosition = indicator.TPOProfilePosition;
		}

		/// <summary>
		/// Volumes and deltas as text; with Values1KDivider, 1000 and more are shown in thousands,
		/// e.g. 12345 as 12.3K.
		/// </summary>
		protected string __getValueString(long value)
		{
			if (((IVolumeProfileIndicator)Indicator).Values1KDivider && Math.Abs(value) >= 1000)
				return (value / 1000d).ToString("0.#", CultureInfo.InvariantCulture) + "K";
			return value.ToString(CultureInfo.InvariantCulture);
		}

		public override string ToPopupString()
		{
			return ModelItem.ToString();
		}

		private ProfileType GetShowProfileType()
		{
			return ((ChartProfilesModel)ModelItem.Model).GetShowProfileType();
		}

		/// <summary>
		/// Width of the delta column (ShowDelta) at the ladders' base.
		/// </summary>
		private float GetDeltaColumnWidth()
		{
			IVolumeProfileIndicator indicator = (IVolumeProfileIndicator)Indicator;
			if (!indicator.ShowDelta)
				return 0;
			return Bounds.Width * (StackedSlot == -1 ? indicator.ProfileDeltaWidthPercentage : indicator.StackedProfileDeltaWidthPercentage) / 100f;
		}

		/// <summary>
		/// Lays the profile out. A chart profile spans its bars (half a bar space beyond the first
		/// and last) and its price range; a stacked profile takes its view's horizontal slot. The
		/// ladders take ProfileWidthPercentage of the width on the ProfilePosition side. When
		/// asked (CalcPixelsPerContract), the pixels per contract of this profile become the
		/// global scale for the pass.
		/// </summary>
		public override void CalcBounds(RenderArgs e)
		{
			Profile2 profile = (Profile2)ModelItem;
			IVolumeProfileIndicator indicator = (IVolumeProfileIndicator)Indicator;
			float halfBarSpace = Indicator.GetBarSpace() / 2;
			float left, right, top, bottom;
			int beginBarIdx = profile.IsEmpty ? assignedBeginBarIdx : profile.BeginBarIdx;
			int endBarIdx = profile.IsEmpty ? assignedEndBarIdx : profile.EndBarIdx;
			if (StackedSlot == -1)
			{
				left = Indicator.GetXByBarIdx(beginBarIdx) - halfBarSpace;
				right = Indicator.GetXByBarIdx(endBarIdx) + halfBarSpace;
			}
			else
			{
				left = View.Bounds.Left;
				right = View.Bounds.Right;
			}
			if (profile.IsEmpty)
			{
				// No prices yet: a small box in the middle of the chart.
				RectangleF chart = Indicator.GetChartBounds();
				top = chart.Top + chart.Height / 2 - BUTTON_SIZE;
				bottom = top + BUTTON_SIZE * 2;
			}
			else
				Indicator.GetYsAroundPrices(profile.High, profile.Low, out top, out bottom);
			Bounds = new RectangleF(left, top, right - left, bottom - top);

			float laddersWidth = Bounds.Width * (StackedSlot == -1 ? indicator.ProfileWidthPercentage : 100f) / 100f;
			VPLaddersBounds = new RectangleF(ProfilePosition == ProfilePosition.Left ? Bounds.Left : Bounds.Right - laddersWidth, Bounds.Top, laddersWidth, Bounds.Height);

			VolumeProfileBaseRenderArgs args = e as VolumeProfileBaseRenderArgs;
			if (args != null && args.CalcPixelsPerContract)
			{
				args.PixelsPerContract = GetPixelsPerContract(ProfileMode == ProfileMode.Delta ? profile.MaxAbsDelta : profile.POCVolume);
				args.PixelsPerContractDelta = GetDeltaColumnWidth() / Math.Max(1, ((ProfilesViewBase)View).MaxLadderAbsDelta);
				args.CalcPixelsPerContract = false;
			}
		}

		private float GetPixelsPerContract(long maxValue)
		{
			return maxValue > 0 ? VPLaddersBounds.Width / maxValue : 0;
		}

		/// <summary>
		/// A ladder bar of one level: length pixels long, offset pixels from the ladders' base.
		/// </summary>
		private RectangleF GetLadderRect(RectangleF area, float offset, float length, float top, float height)
		{
			float x = ProfilePosition == ProfilePosition.Left ? area.Left + offset : area.Right - offset - length;
			return new RectangleF(x, top, length, height);
		}

		/// <summary>
		/// The bar where a later bar's range first reaches the price, or -1 while untouched: a naked
		/// level ends there.
		/// </summary>
		private int GetNakedLevelEndBarIdx(double price)
		{
			return ((VolumeProfileBaseMVC)View.Controller).GetCahrtBarIdxCrossingPrice(price, ((Profile2)ModelItem).EndBarIdx + 1);
		}

		private float GetNakedLevelRight(double price)
		{
			int barIdx = GetNakedLevelEndBarIdx(price);
			return barIdx > -1 ? Indicator.GetXByBarIdx(barIdx) : Indicator.GetChartRight();
		}

		/// <summary>
		/// Draws the profile: background, ladders or area/contour, delta column, values, POC/VA/VWAP
		/// levels, TPO letters with value area and initial balance, border, statistics or legend,
		/// and the control buttons of the selected profile.
		/// </summary>
		public override void Render(RenderArgs e)
		{
			PrepareRenderArgs(e);
			CalcBounds(e);

			VolumeProfileBaseRenderArgs args = (VolumeProfileBaseRenderArgs)e;
			IVolumeProfileIndicator indicator = (IVolumeProfileIndicator)Indicator;
			Profile2 profile = (Profile2)ModelItem;
			args.RenderedViewsCount++;

			if (profile.IsEmpty)
			{
				RenderEpmtyProfile(e);
				if (args.IsSelected && StackedSlot == -1)
					RenderButtons(e);
				return;
			}

			if (indicator.ShowBackground)
				RenderBackground(e);

			ProfileType showProfileType = GetShowProfileType();
			if (showProfileType == ProfileType.VP || showProfileType == ProfileType.All)
				RenderVP(args, indicator, profile);
			if (showProfileType == ProfileType.TPO || showProfileType == ProfileType.All)
				RenderTPO(args, indicator, profile);

			if (indicator.ShowBorder || args.IsSelected)
				RenderBorder(e);

			if (StackedSlot == -1)
				RenderStatistics(e);
			else if (indicator.StackedShowLegend)
				RenderStackedLegend(e, VPLaddersBounds);

			if (args.IsSelected && StackedSlot == -1)
				RenderButtons(e);
		}

		private void RenderVP(VolumeProfileBaseRenderArgs args, IVolumeProfileIndicator indicator, Profile2 profile)
		{
			// A chart profile uses the pass's global scale when profiles are scaled together.
			float pixelsPerContract = args.IsPixelsPerContractGlobal && StackedSlot == -1 ? args.PixelsPerContract : GetPixelsPerContract(ProfileMode == ProfileMode.Delta ? profile.MaxAbsDelta : profile.POCVolume);
			float deltaColumnWidth = GetDeltaColumnWidth();
			long maxAbsDelta = args.IsPixelsPerContractGlobal && StackedSlot == -1 ? ((ProfilesViewBase)View).MaxLadderAbsDelta : profile.MaxAbsDelta;
			float pixelsPerContractDelta = maxAbsDelta > 0 ? deltaColumnWidth / maxAbsDelta : 0;

			if (ProfileMode != ProfileMode.None && ProfilePresentation != ProfilePresentation.Ladders)
			{
				if (ProfileMode == ProfileMode.BuySell)
					RenderBuySellAreaContour(args, pixelsPerContract, ProfilePosition);
				else if (ProfilePresentation == ProfilePresentation.Area)
					RenderVolumeDeltaArea(args, pixelsPerContract, ProfilePosition);
				else
					RenderVolumeDeltaContour(args, pixelsPerContract, ProfilePosition);
			}

			bool first = true;
			foreach (KeyValuePair<double, long> level in profile.EffectiveLadder().ToList())
			{
				double price = level.Key;
				long volume = level.Value;
				long delta = profile.GetDelta(price);
				float top, bottom;
				Indicator.GetYsAroundPrices(profile.GetClusterHigh(price), price, out top, out bottom);
				float height = bottom - top;
				RectangleF row = new RectangleF(VPLaddersBounds.Left, top, VPLaddersBounds.Width, height);

				// The first profile of a pass fits the shared value font to its level height.
				if (first && args.IsFirstVPRender)
				{
					AutoscaleTextFormatsVP(args, row);
					args.IsFirstVPRender = false;
				}
				first = false;

				if (ProfilePresentation == ProfilePresentation.Ladders)
				{
					switch (ProfileMode)
					{
						case ProfileMode.Volume:
							RenderVolumeDeltaItem(args, price, volume, GetLadderRect(VPLaddersBounds, 0, volume * pixelsPerContract, top, height));
							break;
						case ProfileMode.VolumeDelta:
							// The bar is as long as the volume and coloured by the delta.
							RenderVolumeDeltaItem(args, price, delta, GetLadderRect(VPLaddersBounds, 0, volume * pixelsPerContract, top, height));
							break;
						case ProfileMode.Delta:
							RenderDeltaItem(args, delta, GetLadderRect(VPLaddersBounds, 0, Math.Abs(delta) * pixelsPerContract, top, height), false);
							break;
						case ProfileMode.BuySell:
							// Sell volume is stacked beyond the buy volume.
							long buy = profile.GetVolume(TradeSide.Ask, price);
							long sell = profile.GetVolume(TradeSide.Bid, price);
							RenderBuySellItem(args, TradeSide.Ask, buy, GetLadderRect(VPLaddersBounds, 0, buy * pixelsPerContract, top, height));
							RenderBuySellItem(args, TradeSide.Bid, sell, GetLadderRect(VPLaddersBounds, buy * pixelsPerContract, sell * pixelsPerContract, top, height));
							break;
					}
					if (indicator.ShowLadderBorder && ProfileMode != ProfileMode.None)
						RenderItemBounds(args, row);
				}

				if (indicator.ShowDelta)
					RenderDeltaItem(args, delta, GetLadderRect(Bounds, 0, Math.Abs(delta) * pixelsPerContractDelta, top, height), true);

				if (args.RenderValues && indicator.ValuesMode != ValuesMode.None)
				{
					string value = indicator.ValuesMode == ValuesMode.Volume ? __getValueString(volume)
						: indicator.ValuesMode == ValuesMode.Delta ? __getValueString(delta)
						: __getValueString(profile.GetVolume(TradeSide.Bid, price)) + "x" + __getValueString(profile.GetVolume(TradeSide.Ask, price));
					RenderItemValue(args, value, row, ProfilePosition);
				}
			}

			RenderVolumeLevel(args, profile.POC, POCMode, "POC", LevelType.POC, ProfileLevelType.POC);
			RenderVolumeLevel(args, profile.VAH, VAHMode, "VAH", LevelType.VAHVAL, ProfileLevelType.VAH);
			RenderVolumeLevel(args, profile.VAL, VALMode, "VAL", LevelType.VAHVAL, ProfileLevelType.VAL);

			switch (VWAPMode)
			{
				case VWAPMode.Last:
					RenderLevel(args, profile.VWAP, 0, 0, LevelMode.On, GetLabelString(profile.VWAP, "VWAP", " "), LevelType.VWAP, Bounds.Right);
					break;
				case VWAPMode.Dynamic:
					RenderDynamicVWAP(args);
					break;
				case VWAPMode.DynamicStdDev1:
				case VWAPMode.DynamicStdDev2:
					RenderDynamicVWAP(args);
					RenderDeviation(args, indicator.Sigma1, DeviationType.Deviation1);
					RenderDeviation(args, -indicator.Sigma1, DeviationType.Deviation1);
					if (VWAPMode == VWAPMode.DynamicStdDev2)
					{
						RenderDeviation(args, indicator.Sigma2, DeviationType.Deviation2);
						RenderDeviation(args, -indicator.Sigma2, DeviationType.Deviation2);
					}
					break;
			}
		}

		/// <summary>
		/// POC, VAH or VAL: a developing mode draws the per-bar series, the others one line; naked
		/// lines run until a later bar trades at the price.
		/// </summary>
		private void RenderVolumeLevel(VolumeProfileBaseRenderArgs args, double price, LevelMode levelMode, string abbr, LevelType levelType, ProfileLevelType profileLevelType)
		{
			Profile2 profile = (Profile2)ModelItem;
			switch (levelMode)
			{
				case LevelMode.Off:
					return;
				case LevelMode.Developing:
					RenderDevelopingSeries(args, profileLevelType, Bounds, -1);
					return;
				case LevelMode.DevelopingNaked:
					RenderDevelopingSeries(args, profileLevelType, Bounds, GetNakedLevelEndBarIdx(price));
					return;
			}
			long volume;
			profile.EffectiveLadder().TryGetValue(price, out volume);
			RenderLevel(args, price, volume, profile.GetDelta(price), levelMode, GetLabelString(price, abbr, " "), levelType, levelMode == LevelMode.Naked ? GetNakedLevelRight(price) : Bounds.Right);
		}

		/// <summary>
		/// TPO letters in rows by price, or in one column per period when split. The cells take at
		/// most TPOMaxWidthPercentage of the profile width on the TPO side; the first profile of a
		/// pass fits the shared letter font to its cells and the others use the same cell width.
		/// </summary>
		private void RenderTPO(VolumeProfileBaseRenderArgs args, IVolumeProfileIndicator indicator, Profile2 profile)
		{
			bool split = StackedSlot == -1 && indicator.TPOSplit;
			int columns = split ? profile.TPOSplits.Count : (profile.TPOLadder.Count > 0 ? profile.TPOLadder.Max(x => x.Value.Count) : 0);
			if (columns == 0)
				return;

			float top, bottom;
			Indicator.GetYsAroundPrices(profile.GetClusterHigh(profile.Low), profile.Low, out top, out bottom);
			float cellHeight = bottom - top;
			float maxWidth = Bounds.Width * (StackedSlot == -1 ? indicator.TPOMaxWidthPercentage : 100f) / 100f;
			float cellWidth = maxWidth / columns;
			if (args.IsFirstTPORender)
			{
				AutoscaleTextFormatsTPO(args, ref cellWidth, cellHeight);
				args.TPOCellWidth = cellWidth;
				args.IsFirstTPORender = false;
			}
			else
				cellWidth = Math.Max(args.TPOCellWidth, GetTPOCellMinWidth(args));

			RectangleF tpoBounds = new RectangleF(TPOPosition == ProfilePosition.Left ? Bounds.Left : Bounds.Right - cellWidth * columns, Bounds.Top, cellWidth * columns, Bounds.Height);
			RenderTPO_VA_POC(args, tpoBounds, cellWidth);

			if (split)
			{
				for (int i = 0; i < profile.TPOSplits.Count; i++)
				{
					float x = TPOPosition == ProfilePosition.Left ? Bounds.Left + i * cellWidth : Bounds.Right - (i + 1) * cellWidth;
					RenderTPOSplit(args, profile.TPOSplits[i], new RectangleF(x, Bounds.Top, cellWidth, Bounds.Height));
				}
			}
			else
			{
				foreach (double price in profile.TPOLadder.Keys.ToList())
				{
					Indicator.GetYsAroundPrices(profile.GetClusterHigh(price), price, out top, out bottom);
					float x = TPOPosition == ProfilePosition.Left ? Bounds.Left : Bounds.Right - cellWidth;
					RenderTPORow(args, price, new RectangleF(x, top, cellWidth, bottom - top));
				}
			}

			if (StackedSlot == -1 && indicator.TPOShowInitialBalance && profile.IBHigh >= profile.IBLow)
				RenderTPO_IB(args);
		}

		/// <summary>
		/// The delete box at the top corner on the profile's side, the resize handles in the middle
		/// of both edges, then a row of captioned buttons for mode, position, presentation, VWAP,
		/// POC and VAH/VAL.
		/// </summary>
		private void RenderButtons(RenderArgs e)
		{
			RectangleF bounds = Bounds;
			DeleteButtonBounds = new RectangleF(ProfilePosition == ProfilePosition.Left ? bounds.Left : bounds.Right - BUTTON_SIZE, bounds.Top - BUTTON_SIZE * 2, BUTTON_SIZE, BUTTON_SIZE);
			ResizeButtonLeftBounds = new RectangleF(bounds.Left - BUTTON_SIZE / 2, bounds.Top + bounds.Height / 2 - BUTTON_SIZE / 2, BUTTON_SIZE, BUTTON_SIZE);
			ResizeButtonRightBounds = new RectangleF(bounds.Right - BUTTON_SIZE / 2, bounds.Top + bounds.Height / 2 - BUTTON_SIZE / 2, BUTTON_SIZE, BUTTON_SIZE);
			RenderControlButtons(e);

			RectangleF button = RectangleF.Empty;
			DrawControlButton(e, ProfileMode.ToString(), ref button, RectangleF.Empty);
			ModeButtonBounds = button;
			DrawControlButton(e, ProfilePosition.ToString(), ref button, ModeButtonBounds);
			PositionButtonBounds = button;
			DrawControlButton(e, ProfilePresentation.ToString(), ref button, PositionButtonBounds);
			ViewButtonBounds = button;
			DrawControlButton(e, "VWAP:" + VWAPMode, ref button, ViewButtonBounds);
			ShowVWAPButtonBounds = button;
			DrawControlButton(e, "POC:" + POCMode, ref button, ShowVWAPButtonBounds);
			ShowPOCButtonBounds = button;
			DrawControlButton(e, "VA:" + VAHMode, ref button, ShowPOCButtonBounds);
			ShowVAHVALButtonBounds = button;
		}
	}
}
