/*
 * Drives one chart profile view model and STACKED_COUNT stacked view models. It forwards property
 * changes and execution data to them and builds them in PrepareViewModel. The chart profiles are
 * drawn in the optimized pass; the stacked ones are drawn in the full pass after being laid out
 * side by side right of the chart. Mouse and key handlers run a state machine over ControlState
 * that creates, resizes, selects, cycles settings of and deletes custom profiles, with anchorX
 * holding the fixed edge during a drag. Stacked models whose show type is None get no data,
 * property changes or rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using System.Drawing;

namespace TelreVan
{
	public abstract class VolumeProfileControllerBase : OptimizedRenderBaseMVC
	{
		public static readonly int STACKED_COUNT = 3;
		private ViewModel chartProfilesViewModel;
		private ViewModel[] stackedProfileViewModels;
		public ViewModel ChartProfilesViewModel
		{
			get
			{
				return chartProfilesViewModel;
			}
			protected set
			{
				chartProfilesViewModel = value;
			}
		}
		public ViewModel[] StackedProfileViewModels
		{
			get
			{
				return stackedProfileViewModels;
			}
			protected set
			{
				stackedProfileViewModels = value;
			}
		}
		protected bool addKeyPressed;
		/// <summary>
		/// The edge that stays fixed while a profile is being added or resized; the mouse X moves
		/// the other edge.
		/// </summary>
		private float anchorX;
		private DateTime lastEventTime;
		/// <summary>
		/// Gap between adjacent stacked panels, subtracted once per gap when panel width is
		/// computed.
		/// </summary>
		private static readonly int stackedSpacing = 5;
		/// <summary>
		/// The constructor only allocates the stacked array; its entries and ChartProfilesViewModel
		/// must be assigned before Dispose, data or render calls, which dereference them.
		/// </summary>
		public VolumeProfileControllerBase(IIndicator Indicator)
			: base(Indicator)
		{
			lastEventTime = DateTime.MinValue;
			StackedProfileViewModels = new ViewModel[STACKED_COUNT];
		}
		public override void Dispose()
		{
			ChartProfilesViewModel.Dispose();
			for (int i = 0; i < StackedProfileViewModels.Length; i++)
			{
				StackedProfileViewModels[i].Dispose();
			}
			base.Dispose();
		}
		public override void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
		{
			base.PropertyChangedEventHandler(sender, e);
			ChartProfilesViewModel.OnPropertyChanged(sender, e);
			for (int i = 0; i < StackedProfileViewModels.Length; i++)
			{
				if (((IVolumeProfileIndicator)Indicator).StackedShowProfileType[i] != ProfileType.None)
				{
					StackedProfileViewModels[i].OnPropertyChanged(sender, e);
				}
			}
		}
		public override void OnQuote(QuoteEventArgs e)
		{
		}
		/// <summary>
		/// Data reaches the models only when CheckLicense(1) passes, and EffectiveVolume is set
		/// before any model sees the event.
		/// </summary>
		public override void OnExecution(ExecutionEventArgs e)
		{
			if (!Indicator.CheckLicense(1))
			{
				return;
			}
			base.OnExecution(e);
			// ProfileAccuracy Tick feeds tick volume to the profiles; any other value feeds bar
			// volume.
			e.EffectiveVolume = ((IVolumeProfileIndicator)Indicator).ProfileAccuracy == ProfileAccuracy.Tick ? e.TickVolume : e.BarVolume;
			ChartProfilesViewModel.Model.OnDataEvent(e);
			for (int i = 0; i < StackedProfileViewModels.Length; i++)
			{
				if (((IVolumeProfileIndicator)Indicator).StackedShowProfileType[i] != ProfileType.None)
				{
					StackedProfileViewModels[i].Model.OnDataEvent(e);
				}
			}
		}
		public override void OnMarketDepth(object e)
		{
		}
		/// <summary>
		/// Each model is built only when its show type is not None and is switched to
		/// ProcessingData after Build; RefreshView runs once all are built.
		/// </summary>
		public override void PrepareViewModel()
		{
			ForceAddToModel();
			if (((IVolumeProfileIndicator)Indicator).ShowProfileType != ProfileType.None)
			{
				ChartProfilesViewModel.Build();
				ChartProfilesViewModel.Model.State = ModelState.ProcessingData;
			}
			for (int i = 0; i < StackedProfileViewModels.Length; i++)
			{
				if (((IVolumeProfileIndicator)Indicator).StackedShowProfileType[i] != ProfileType.None)
				{
					StackedProfileViewModels[i].Build();
					StackedProfileViewModels[i].Model.State = ModelState.ProcessingData;
				}
			}
			RefreshView();
		}
		public override void ForceAddToModel()
		{
		}
		/// <summary>
		/// Bounds are arranged before the stacked views render, so each uses the slot computed for
		/// this frame.
		/// </summary>
		public override void Render(RenderArgs e)
		{
			base.Render(e);
			ArrangeStackedProfiles();
			for (int i = 0; i < StackedProfileViewModels.Length; i++)
			{
				if (((IVolumeProfileIndicator)Indicator).StackedShowProfileType[i] != ProfileType.None)
				{
					StackedProfileViewModels[i].View.Render(e);
				}
			}
		}
		public override void OptimizedRender(RenderArgs e)
		{
			base.OptimizedRender(e);
			ChartProfilesViewModel.View.Render(e);
		}
		public override int GetViewItemsCount()
		{
			return ChartProfilesViewModel.View.Count<IViewItem>();
		}
		/// <summary>
		/// Example: ChartRightMargin 200, left and right margins 10, three active panels gives (200
		/// - 10 - 10 - 5 * 2) / 3 ≈ 56.67 wide. The panels start at chart right + 10, + 71.67 and +
		/// 133.33, so the last one ends 10 short of the margin. Only X and width are set; Y and
		/// height are 0.
		/// </summary>
		private void ArrangeStackedProfiles()
		{
			int activeCount = 0;
			for (int i = 0; i < STACKED_COUNT; i++)
			{
				if (((IVolumeProfileIndicator)Indicator).StackedProfileCreation[i] != ProfileCreation.None && ((IVolumeProfileIndicator)Indicator).StackedShowProfileType[i] != ProfileType.None)
				{
					activeCount++;
				}
			}
			if (activeCount > 0)
			{
				float panelWidth = (float)(Indicator.ChartRightMargin - ((IVolumeProfileIndicator)Indicator).StackedLeftMargin - ((IVolumeProfileIndicator)Indicator).StackedRightMargin - stackedSpacing * (activeCount - 1)) / activeCount;
				int placedCount = 0;
				float panelLeft = Indicator.GetChartRight() + ((IVolumeProfileIndicator)Indicator).StackedLeftMargin;
				for (int i = 0; i < STACKED_COUNT; i++)
				{
					// Slots are given only to the panels counted in the width above.
					if (((IVolumeProfileIndicator)Indicator).StackedProfileCreation[i] != ProfileCreation.None && ((IVolumeProfileIndicator)Indicator).StackedShowProfileType[i] != ProfileType.None)
					{
						if (placedCount > 0)
						{
							panelLeft += panelWidth + stackedSpacing;
						}
						StackedProfileViewModels[i].View.Bounds = new RectangleF(panelLeft, 0f, panelWidth, 0f);
						placedCount++;
					}
				}
			}
		}
		public override void OnCalculateMinMax(int fromIndex, int toIndex)
		{
		}
		public override void VisualsAtPosition(Point pos, List<ISimpleVisual> visuals)
		{
		}
		public override void VisualsAtPosition(Point pos, List<IVisual> visuals)
		{
			base.VisualsAtPosition(pos, visuals);
			foreach (IViewItem current in ChartProfilesViewModel.View)
			{
				if (current.IsInside(pos.X, pos.Y))
				{
					visuals.Add((IVisual)current);
				}
			}
		}
		/// <summary>
		/// Walks bar indices upward from startBarIdx while a profile exists at that key and returns
		/// the first whose Low..High range holds the price, inclusive. The walk stops at the first
		/// missing key and returns -1. Example: profiles at 5, 6 and 7, with the price only inside
		/// 7's range, gives 7.
		/// </summary>
		public int GetCahrtBarIdxCrossingPrice(double price, int startBarIdx)
		{
			int result = -1;
			while (((ProfileData)ChartProfilesViewModel.Model.Data).Profiles.ContainsKey(startBarIdx))
			{
				ProfileBase profileBase = ((ProfileData)ChartProfilesViewModel.Model.Data).Profiles[startBarIdx];
				if (price <= profileBase.High && price >= profileBase.Low)
				{
					result = startBarIdx;
					break;
				}
				startBarIdx++;
			}
			return result;
		}
		/// <summary>
		/// The final move applies the range at the click position before the state returns to None.
		/// </summary>
		private void FinishMouseAction(object sender, MouseEventArgs e)
		{
			OnMouseMove(sender, e);
			ControlState = ControlState.None;
			Indicator.ForceRefreshChart();
		}
		/// <summary>
		/// Button clicks that return early skip base.OnMouseDown; exceptions go to
		/// HandleThrowExceptionAndTerminate and base still runs afterwards.
		/// </summary>
		public override void OnMouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				// Mouse editing only works when profiles are created as Custom.
				if (e.LeftButton == MouseButtonState.Pressed && ((IVolumeProfileIndicator)Indicator).ProfileCreation == ProfileCreation.Custom)
				{
					Point pos = GetPosition(e);
					if (ControlState == ControlState.Resizing)
					{
						FinishMouseAction(sender, e);
					}
					else if (ControlState == ControlState.AddingClick2)
					{
						FinishMouseAction(sender, e);
					}
					else if (ControlState == ControlState.AddingClick1 || (ControlState == ControlState.None && addKeyPressed))
					{
						AddProfileUI(pos);
						ControlState = ControlState.AddingClick2;
					}
					else if (ControlState == ControlState.None)
					{
						ProfileViewItemBase profileViewItemBase = Selected as ProfileViewItemBase;
						if (profileViewItemBase != null)
						{
							if (profileViewItemBase.ResizeButtonLeftBounds.Contains(pos))
							{
								// The left button fixes the right edge at the larger of the end
								// bar's X and the item's right bound, so dragging moves the left
								// edge.
								anchorX = System.Math.Max(Indicator.GetXByBarIdx(((Profile2)profileViewItemBase.ModelItem).EndBarIdx), profileViewItemBase.Bounds.Right);
								ControlState = ControlState.Resizing;
								return;
							}
							if (profileViewItemBase.ResizeButtonRightBounds.Contains(pos))
							{
								anchorX = System.Math.Min(Indicator.GetXByBarIdx(((Profile2)profileViewItemBase.ModelItem).BeginBarIdx), profileViewItemBase.Bounds.Left);
								ControlState = ControlState.Resizing;
								return;
							}
							if (profileViewItemBase.PositionButtonBounds.Contains(pos))
							{
								((IVolumeProfileIndicator)Indicator).ProfilePosition = (profileViewItemBase.ProfilePosition = (ProfilePosition)NextEnumValue<ProfilePosition>(profileViewItemBase.ProfilePosition));
								return;
							}
							if (Selected == profileViewItemBase && profileViewItemBase.ModeButtonBounds.Contains(pos))
							{
								((IVolumeProfileIndicator)Indicator).ProfileMode = (profileViewItemBase.ProfileMode = (ProfileMode)NextEnumValue<ProfileMode>(profileViewItemBase.ProfileMode));
								return;
							}
							if (profileViewItemBase.ViewButtonBounds.Contains(pos))
							{
								((IVolumeProfileIndicator)Indicator).ProfilePresentation = (profileViewItemBase.ProfilePresentation = (ProfilePresentation)NextEnumValue<ProfilePresentation>(profileViewItemBase.ProfilePresentation));
								return;
							}
							if (profileViewItemBase.ShowVWAPButtonBounds.Contains(pos))
							{
								((IVolumeProfileIndicator)Indicator).VWAPMode = (profileViewItemBase.VWAPMode = (VWAPMode)NextEnumValue<VWAPMode>(profileViewItemBase.VWAPMode));
								return;
							}
							if (profileViewItemBase.ShowPOCButtonBounds.Contains(pos))
							{
								((IVolumeProfileIndicator)Indicator).POCMode = (profileViewItemBase.POCMode = (LevelMode)NextEnumValue<LevelMode>(profileViewItemBase.POCMode));
								return;
							}
							if (profileViewItemBase.ShowVAHVALButtonBounds.Contains(pos))
							{
								((IVolumeProfileIndicator)Indicator).VAHVALMode = (profileViewItemBase.VAHMode = (profileViewItemBase.VALMode = (LevelMode)NextEnumValue<LevelMode>(profileViewItemBase.VAHMode)));
								return;
							}
							if (profileViewItemBase.DeleteButtonBounds.Contains(pos))
							{
								Selected.Delete();
								Selected = null;
								Indicator.ForceRefreshChart();
								return;
							}
						}
						// Clicks on overlapping profiles cycle the selection: with hits A, B, C in
						// view order, successive clicks select C, then B, then A, then C again. A
						// single hit that is already selected is deselected.
						List<IViewItem> list = new List<IViewItem>();
						foreach (IViewItem current in ChartProfilesViewModel.View)
						{
							if (((RectangleF)current.Bounds).Contains(pos))
							{
								list.Add(current);
							}
						}
						if (list.Count > 0)
						{
							int selectedIndex = list.IndexOf(Selected);
							if (selectedIndex < 0)
							{
								Selected = list[list.Count - 1];
							}
							else
							{
								if (selectedIndex == 0)
								{
									Selected = ((list.Count > 1) ? list[list.Count - 1] : null);
								}
								else
								{
									if (selectedIndex == ChartProfilesViewModel.View.Count<IViewItem>() - 1)
									{
										Selected = ((list.Count > 1) ? list[selectedIndex - 1] : null);
									}
									else
									{
										Selected = list[selectedIndex - 1];
									}
								}
							}
						}
						else
						{
							Selected = null;
						}
						Indicator.ForceRefreshChart();
					}
				}
			}
			catch (Exception ex)
			{
				Indicator.HandleThrowExceptionAndTerminate(ex);
			}
			base.OnMouseDown(sender, e);
		}
		/// <summary>
		/// Creates a zero-width profile at the click X and selects it; OnMouseDown then sets
		/// AddingClick2 so mouse moves stretch it.
		/// </summary>
		public void AddProfileUI(Point eventPoint)
		{
			if (chartHint != null)
			{
				chartHint.Hide();
			}
			anchorX = (float)eventPoint.X;
			Selected = ChartProfilesViewModel.AddViewModelItem();
			Selected.AssignRange(anchorX, anchorX);
			ControlState = ControlState.AddingClick1;
			Indicator.ForceRefreshChart();
		}
		public void AddProfileUIClick(object sender, EventArgs e)
		{
			ControlState = ControlState.AddingClick1;
		}
		public override void OnMouseMove(object sender, MouseEventArgs e)
		{
			// Ordering the anchor and the mouse X keeps left ≤ right whichever way the mouse is
			// dragged; AssignRange runs under the lock Render also uses.
			if (ControlState == ControlState.Resizing || ControlState == ControlState.AddingClick2)
			{
				if (Selected != null)
				{
					Point position = GetPosition(e);
					float mouseX = (float)position.X;

					float left = System.Math.Min(anchorX, mouseX);
					float right = System.Math.Max(anchorX, mouseX);
					lock (Indicator.Sync)
					{
						Selected.AssignRange(left, right);
					}
					Indicator.RefreshChart();
				}
			}
			base.OnMouseMove(sender, e);
		}
		public override void OnKeyDown(object sender, KeyEventArgs e)
		{
			// The add-key flag is recomputed from keyboard state on both key down and key up, so
			// it follows the key as it is held and released.
			addKeyPressed = e.KeyboardDevice.IsKeyDown((Key)keyTranslator.ToWindowsKey(((IVolumeProfileIndicator)Indicator).AddProfileKey));
			base.OnKeyDown(sender, e);
		}
		public override void OnKeyUp(object sender, KeyEventArgs e)
		{
			addKeyPressed = e.KeyboardDevice.IsKeyDown((Key)keyTranslator.ToWindowsKey(((IVolumeProfileIndicator)Indicator).AddProfileKey));
			// Escape during either adding state deletes the half-made profile and returns to None.
			if (e.Key == Key.Escape)
			{
				if (ControlState == ControlState.AddingClick1 || ControlState == ControlState.AddingClick2)
				{
					if (Selected != null)
					{
						try
						{
							Selected.Delete();
							Selected = null;
							Indicator.ForceRefreshChart();
						}
						catch (Exception ex)
						{
							Indicator.HandleThrowExceptionAndTerminate(ex);
						}
					}
					ControlState = ControlState.None;
				}
			}
			base.OnKeyUp(sender, e);
		}
		/// <summary>
		/// Example over values A, B, C: current B returns C; current C ends the loop and returns A.
		/// A value that is not found also returns the first value.
		/// </summary>
		private Enum NextEnumValue<TEnum>(Enum current)
		{
			bool found = false;
			bool isFirst = true;
			Enum first = current;
			foreach (Enum value in Enum.GetValues(typeof(TEnum)))
			{
				if (isFirst)
				{
					first = value;
					isFirst = false;
				}
				if (found)
				{
					return value;
				}
				found = current.Equals(value);
			}
			return first;
		}
	}
}
