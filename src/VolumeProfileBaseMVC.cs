/*
 * Draws one set of chart volume profiles plus up to three stacked profiles in the chart's right
 * margin, and lets the user create, resize and edit the chart profiles with the mouse and
 * keyboard. OnExecution passes each execution to the chart profile model and to each shown stacked
 * model. PrepareViewModel builds those models once. Render lays out and draws the stacked
 * profiles, and OptimizedRender draws the chart profiles. Mouse and key handlers drive a small
 * state machine kept in ControlState, Selected and anchorX. A new profile takes one click to start
 * it and another to fix it, while a resize takes a press on an edge button and then a second
 * click.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Input;
using System.ComponentModel;
using System.Linq;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.NinjaScript;

namespace TelreVan
{
    public abstract class VolumeProfileBaseMVC : OptimizedRenderBaseMVC
    {
        /// <summary>
        /// Sets the size of the stacked view model array. ReboundStackedBounds loops to this count,
        /// while the other loops use the array length.
        /// </summary>
        public static readonly int STACKED_COUNT = 3;
        private ViewModel chartProfilesViewModel;
        private ViewModel[] stackedProfileViewModels;
        /// <summary>
        /// Set from the real keyboard state on every key event. While ControlState is None, a left
        /// click with this set starts a new profile.
        /// </summary>
        protected bool addKeyPressed;
        /// <summary>
        /// Fixed screen x of the profile edge that stays put during an add or resize drag.
        /// OnMouseMove spans the profile from here to the pointer.
        /// </summary>
        private float anchorX;
        private DateTime lastTime;
        /// <summary>
        /// Gap in pixels left between neighbouring stacked profiles in ReboundStackedBounds.
        /// </summary>
        private static readonly int STACKED_SEPARATOR_DISTANCE = 5;

        public ViewModel ChartProfilesViewModel
        {
            get { return chartProfilesViewModel; }
            protected set { chartProfilesViewModel = value; }
        }

        public ViewModel[] StackedProfileViewModels
        {
            get { return stackedProfileViewModels; }
            protected set { stackedProfileViewModels = value; }
        }

        public VolumeProfileBaseMVC(IIndicator Indicator) : base(Indicator)
        {
            lastTime = DateTime.MinValue;
            // The subclass fills every slot, since Dispose, PropertyChangedEventHandler and
            // OnExecution index all STACKED_COUNT entries.
            StackedProfileViewModels = new ViewModel[STACKED_COUNT];
        }

        /// <summary>
        /// Every view model must be non-null by now, because each one is disposed without a null
        /// check before the base is disposed.
        /// </summary>
        public override void Dispose()
        {
            chartProfilesViewModel.Dispose();
            for (int i = 0; i < stackedProfileViewModels.Length; i++)
            {
                stackedProfileViewModels[i].Dispose();
            }
            base.Dispose();
        }

        /// <summary>
        /// The chart profile view model always gets the change. A stacked one is skipped while its
        /// ProfileType is None.
        /// </summary>
        public override void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            base.PropertyChangedEventHandler(sender, e);
            chartProfilesViewModel.OnPropertyChanged(sender, e);
            for (int i = 0; i < stackedProfileViewModels.Length; i++)
            {
                if (((IVolumeProfileIndicator)Indicator).StackedShowProfileType[i] == ProfileType.None)
                {
                    continue;
                }
                stackedProfileViewModels[i].OnPropertyChanged(sender, e);
            }
        }

        public override void OnQuote(QuoteEventArgs e) { }

        /// <summary>
        /// Nothing reaches the models unless CheckLicense(1) passes.
        /// </summary>
        public override void OnExecution(ExecutionEventArgs e)
        {
            if (Indicator.CheckLicense(1))
            {
                base.OnExecution(e);
                // An accuracy of Tick feeds tick volume into the profiles; any other value uses bar
                // volume.
                e.EffectiveVolume = ((IVolumeProfileIndicator)Indicator).ProfileAccuracy == ProfileAccuracy.Tick ? e.TickVolume : e.BarVolume;
                // Only the chart profile model sees Idle set while the indicator is not working.
                // The flag is cleared before the stacked models run, so they always get Idle
                // false.
                e.Idle = !Indicator.IsWorking;
                chartProfilesViewModel.Model.OnDataEvent(e);
                e.Idle = false;
                for (int i = 0; i < stackedProfileViewModels.Length; i++)
                {
                    if (((IVolumeProfileIndicator)Indicator).StackedShowProfileType[i] == ProfileType.None)
                    {
                        continue;
                    }
                    stackedProfileViewModels[i].Model.OnDataEvent(e);
                }
            }
        }
        
        public override void OnMarketDepth(object e) { }

        /// <summary>
        /// Order matters here: ForceAddToModel first, then each shown model is built and set to
        /// ProcessingData, and only then is the view refreshed. A model whose ProfileType is None
        /// is neither built nor switched to processing.
        /// </summary>
        public override void PrepareViewModel()
        {
            ForceAddToModel();
            if (((IVolumeProfileIndicator)Indicator).ShowProfileType != ProfileType.None)
            {
                chartProfilesViewModel.Build();
                chartProfilesViewModel.Model.State = ModelState.ProcessingData;
            }
            for (int i = 0; i < stackedProfileViewModels.Length; i++)
            {
                if (((IVolumeProfileIndicator)Indicator).StackedShowProfileType[i] == ProfileType.None)
                {
                    continue;
                }
                stackedProfileViewModels[i].Build();
                stackedProfileViewModels[i].Model.State = ModelState.ProcessingData;                    
            }
            RefreshView();
        }

        public override void ForceAddToModel() { }

        /// <summary>
        /// The profile models are built by their view models in PrepareViewModel and fed by
        /// OnExecution, so there is nothing more to refresh here.
        /// </summary>
        public override void RefreshModel(RefreshModelArgs args) { }

        /// <summary>
        /// Stacked bounds are recomputed on every full render, so they follow the current margin
        /// settings before each stacked view draws. The chart profiles are drawn by OptimizedRender
        /// instead.
        /// </summary>
        public override void Render(RenderArgs e)
        {
            base.Render(e);
            ReboundStackedBounds();
            for (int i = 0; i < stackedProfileViewModels.Length; i++)
            {
                if (((IVolumeProfileIndicator)Indicator).StackedShowProfileType[i] == ProfileType.None)
                {
                    continue;
                }
                stackedProfileViewModels[i].View.Render(e);
            }
        }

        public override void OptimizedRender(RenderArgs e)
        {
            base.OptimizedRender(e);
            chartProfilesViewModel.View.Render(e);
        }
        
        /// <summary>
        /// Counts only the chart profile view items. Stacked items are not included.
        /// </summary>
        public override int GetViewItemsCount()
        {
            return chartProfilesViewModel.View.Count();
        }

        /// <summary>
        /// A slot counts as visible only if both its creation and its show type differ from None.
        /// Render still draws a slot whose creation is None but whose type is not, using whatever
        /// bounds it last had.
        /// </summary>
        private void ReboundStackedBounds()
        {
            float stackedWidth = 0;
            int visibleStackedlCount = 0;
            for (int i = 0; i < STACKED_COUNT; i++)
            {
                if (((IVolumeProfileIndicator)Indicator).StackedProfileCreation[i] == ProfileCreation.None || ((IVolumeProfileIndicator)Indicator).StackedShowProfileType[i] == ProfileType.None)
                {
                    continue;
                }
                visibleStackedlCount++;
            }

            // With no visible slot the method stops here, so it never divides by a zero count.
            if (visibleStackedlCount <= 0)
            {
                return;
            }

            // Width is shared evenly after taking away both margins and the gaps. For example,
            // ChartRightMargin 200, margins 10 and 10, and two visible slots give (200 - 10 - 10 -
            // 5) / 2 = 87.5 each.
            stackedWidth = (float)(Indicator.ChartRightMargin - ((IVolumeProfileIndicator)Indicator).StackedLeftMargin - ((IVolumeProfileIndicator)Indicator).StackedRightMargin 
                           - STACKED_SEPARATOR_DISTANCE * (visibleStackedlCount - 1)) / visibleStackedlCount;
            
            // Slots start just right of the chart area plus the stacked left margin and go left to
            // right in index order.
            float left = Indicator.GetChartRight() + ((IVolumeProfileIndicator)Indicator).StackedLeftMargin;
            int added = 0;
            for (int i = 0; i < STACKED_COUNT; i++)
            {
                if (((IVolumeProfileIndicator)Indicator).StackedProfileCreation[i] == ProfileCreation.None || ((IVolumeProfileIndicator)Indicator).StackedShowProfileType[i] == ProfileType.None)
                {
                    continue;
                }
                if (added > 0)
                {
                    // The first slot sits at the start, and each later one moves by one width plus
                    // the gap. With the numbers above, the second slot starts 92.5 px after the
                    // first.
                    left += stackedWidth + STACKED_SEPARATOR_DISTANCE;
                }
                // Only x and width are set here, and y and height stay 0.
                stackedProfileViewModels[i].View.Bounds = new RectangleF(left, 0, stackedWidth, 0);
                added++;
            }
        }

        public override void OnCalculateMinMax(int fromIndex, int toIndex) { }

        public override void VisualsAtPosition(Point pos, List<ISimpleVisual> visuals) { }

        /// <summary>
        /// Hit testing covers only the chart profile items whose IsInside accepts the point, on top
        /// of what the base adds.
        /// </summary>
        public override void VisualsAtPosition(Point pos, List<IVisual> visuals)
        {
            base.VisualsAtPosition(pos, visuals);           
            foreach (IViewItem item in ChartProfilesViewModel.View)
            {
                if (item.IsInside(pos.X, pos.Y))
                {
                    visuals.Add((IVisual)item);
                }
            }
        }

        /// <summary>
        /// Walks bar indexes upward from startBarIdx for as long as a chart profile exists at each
        /// consecutive index. It returns the first one whose Low &lt;= price &lt;= High, by
        /// Indicator.Compare, or -1 once a missing index is reached. For example, with profiles at
        /// 10 and 11, only 11 holding the price, and a start of 10, it returns 11. A start with no
        /// profile returns -1 at once.
        /// </summary>
        public int GetCahrtBarIdxCrossingPrice(double price, int startBarIdx)
        {
            int res = -1;
            while (((ProfileData)ChartProfilesViewModel.Model.Data).Profiles.ContainsKey(startBarIdx))
            {
                ProfileBase profile = ((ProfileData)ChartProfilesViewModel.Model.Data).Profiles[startBarIdx];
                if (Indicator.Compare(price, profile.High) <= 0 && Indicator.Compare(price, profile.Low) >= 0)
                {   // low <= price <= high
                    res = startBarIdx;
                    break;
                }
                startBarIdx++;
            }
            return res;
        }
        
        #region Mouse events 

        /// <summary>
        /// Ends a drag: one last move applies the range at the pointer, then the state is reset and
        /// the chart redrawn.
        /// </summary>
        private void MouseCapturedHanlder(object sender, MouseEventArgs e)
        {
            OnMouseMove(sender, e);
            ControlState = ControlState.None;
            Indicator.ForceRefreshChart();
        }
        
        /// <summary>
        /// Only left presses act, and only when ProfileCreation is Custom. A press while Resizing
        /// or AddingClick2 finishes the drag, and one while AddingClick1 or with the add key held
        /// starts a new profile. Otherwise the press is tested against the selected profile's
        /// buttons and then used to pick a profile. Each button branch returns from inside the try,
        /// so base.OnMouseDown runs only on the other paths.
        /// </summary>
        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed && ((IVolumeProfileIndicator)Indicator).ProfileCreation == ProfileCreation.Custom)
                {
                    Point eventPoint = GetPosition(e);

                    if (ControlState == ControlState.Resizing)
                    {
                        MouseCapturedHanlder(sender, e);
                    }
                    else if (ControlState == ControlState.AddingClick2)
                    {
                        MouseCapturedHanlder(sender, e);
                    }
                    else if (ControlState == ControlState.AddingClick1 || (ControlState == ControlState.None && addKeyPressed))
                    {
                        // AddProfileUI sets AddingClick1, and the next line moves on to
                        // AddingClick2 so that mouse moves stretch the new profile.
                        AddProfileUI(eventPoint);
                        ControlState = ControlState.AddingClick2;
                    }
                    else if (ControlState == ControlState.None)
                    {
                        ProfileViewItemBase profileView = Selected as ProfileViewItemBase;
                        if (profileView != null)
                        {
                            if (profileView.ResizeButtonLeftBounds.Contains(eventPoint))
                            {
                                // The left edge button keeps the right edge fixed. The anchor is
                                // the larger of the end bar's x and the view's right edge, so
                                // dragging moves the left side.
                                anchorX = Math.Max(Indicator.GetXByBarIdx(((Profile2)profileView.ModelItem).EndBarIdx), profileView.Bounds.Right);
                                this.ControlState = ControlState.Resizing;
                                return;
                            }
                            else if (profileView.ResizeButtonRightBounds.Contains(eventPoint))
                            {
                                // Mirror of the left button: the anchor is the smaller of the
                                // begin bar's x and the view's left edge, so the right side moves.
                                anchorX = Math.Min(Indicator.GetXByBarIdx(((Profile2)profileView.ModelItem).BeginBarIdx), profileView.Bounds.Left);
                                this.ControlState = ControlState.Resizing;
                                return;
                            }
                            else if (profileView.PositionButtonBounds.Contains(eventPoint))
                            {
                                IVolumeProfileIndicator indicator = (IVolumeProfileIndicator)Indicator;
                                // Steps the position to the next value of the enum, wrapping
                                // around, and stores it on both the view item and the indicator.
                                indicator.ProfilePosition = profileView.ProfilePosition = (ProfilePosition)EnumValueSelector<ProfilePosition>(profileView.ProfilePosition);
                                return;
                            }
                            if (Selected == profileView)
                            {
                                if (profileView.ModeButtonBounds.Contains(eventPoint))
                                {
                                    IVolumeProfileIndicator indicator = (IVolumeProfileIndicator)Indicator;
                                    indicator.ProfileMode = profileView.ProfileMode = (ProfileMode)EnumValueSelector<ProfileMode>(profileView.ProfileMode);
                                    return;
                                }
                            }
                            if (profileView.ViewButtonBounds.Contains(eventPoint))
                            {
                                IVolumeProfileIndicator indicator = (IVolumeProfileIndicator)Indicator;
                                indicator.ProfilePresentation = profileView.ProfilePresentation = (ProfilePresentation)EnumValueSelector<ProfilePresentation>(profileView.ProfilePresentation);
                                return;
                            }
                            else if (profileView.ShowVWAPButtonBounds.Contains(eventPoint))
                            {
                                ((IVolumeProfileIndicator)Indicator).VWAPMode = profileView.VWAPMode = (VWAPMode)EnumValueSelector<VWAPMode>(profileView.VWAPMode);
                                return;
                            }
                            else if (profileView.ShowPOCButtonBounds.Contains(eventPoint))
                            {
                                ((IVolumeProfileIndicator)Indicator).POCMode = profileView.POCMode = (LevelMode)EnumValueSelector<LevelMode>(profileView.POCMode);
                                return;
                            }
                            else if (profileView.ShowVAHVALButtonBounds.Contains(eventPoint))
                            {
                                IVolumeProfileIndicator indicator = (IVolumeProfileIndicator)Indicator;
                                // VAH and VAL share one mode, stepped from the current VAHMode.
                                indicator.VAHVALMode = profileView.VAHMode = profileView.VALMode = (LevelMode)EnumValueSelector<LevelMode>(profileView.VAHMode);
                                return;
                            }
                            else if (profileView.DeleteButtonBounds.Contains(eventPoint))
                            {
                                Selected.Delete();
                                Selected = null;
                                Indicator.ForceRefreshChart();
                                return;
                            }
                        }

                        // Gathers every chart profile item whose bounds hold the point, in view
                        // order.
                        List<IViewItem> intersects = new List<IViewItem>();
                        foreach (IViewItem item in ChartProfilesViewModel.View)
                        {
                            if (((RectangleF)item.Bounds).Contains(eventPoint))
                            {
                                intersects.Add(item);
                            }
                        }

                        if (intersects.Count() > 0)
                        {
                            // Repeated clicks on overlapping profiles cycle the selection. With
                            // items A and B under the point and nothing selected, B is chosen, the
                            // next click picks A, and the one after wraps back to B. A single item
                            // is deselected when clicked again.
                            int index = intersects.IndexOf(Selected);
                            if (index < 0)
                            {
                                Selected = intersects[intersects.Count - 1];
                            }
                            else if (index == 0)
                            {
                                Selected = intersects.Count > 1 ? intersects[intersects.Count() - 1] : null;
                            }
                            else if (index == (ChartProfilesViewModel.View.Count() - 1))
                            {
                                Selected = intersects.Count > 1 ? intersects[index - 1] : null;
                            }
                            else
                            {
                                Selected = intersects[index - 1];
                            }
                        }
                        else
                        {
                            // A click on empty space clears the selection.
                            Selected = null;
                        }
                        Indicator.ForceRefreshChart();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are passed to the indicator's handler, and base.OnMouseDown still
                // runs afterwards.
                Indicator.HandleThrowExceptionAndTerminate(ex);
            }
            base.OnMouseDown(sender, e);
        }

        /// <summary>
        /// Starts a zero-width profile at the click x, with the anchor there, so later moves widen
        /// it from that point. Any shown chart hint is hidden first.
        /// </summary>
        public void AddProfileUI(Point eventPoint)
        {
            if (chartHint != null)
            {
                chartHint.Hide();
            }
            anchorX = eventPoint.X;
            Selected = ChartProfilesViewModel.AddViewModelItem();
            Selected.AssignRange(eventPoint.X, eventPoint.X);
            ControlState = ControlState.AddingClick1;
            Indicator.ForceRefreshChart();
        }

        /// <summary>
        /// Arms adding without the add key, so the next left click on the chart starts a profile.
        /// </summary>
        public void AddProfileUIClick(object sender, EventArgs e)
        {
            ControlState = ControlState.AddingClick1;
        }

        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Acts only during an add or resize drag with a selection.
            if ((ControlState == ControlState.AddingClick2 || ControlState == ControlState.Resizing) && Selected != null)
            {
                Point eventPoint = GetPosition(e);
                // Ordering the two x values lets the pointer cross the anchor. Dragging to the
                // left of it makes the pointer the left edge.
                float left = Math.Min(anchorX, eventPoint.X), right = Math.Max(anchorX, eventPoint.X);
                // The range change is made under the indicator's Sync lock.
                lock (Indicator.Sync)
                {
                    Selected.AssignRange(left, right);
                }
                Indicator.RefreshChart();
            }
            base.OnMouseMove(sender, e);
        }

        #endregion

        #region Keyboard events

        public override void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Reads whether the configured add key is down right now, rather than whether it is
            // e.Key, so releasing another key leaves the flag correct.
            addKeyPressed = e.KeyboardDevice.IsKeyDown((Key)keyTranslator.ToWindowsKey(((IVolumeProfileIndicator)Indicator).AddProfileKey));
            base.OnKeyDown(sender, e);
        }

        public override void OnKeyUp(object sender, KeyEventArgs e)
        {
            addKeyPressed = e.KeyboardDevice.IsKeyDown((Key)keyTranslator.ToWindowsKey(((IVolumeProfileIndicator)Indicator).AddProfileKey));
            // Escape cancels only an add in progress. It deletes the half-made profile and returns
            // to None, and a resize is left as it is.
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

        #endregion

        /// <summary>
        /// Returns the value declared after the given one in T. After the last value, or when the
        /// value is not found, it wraps to the first. For example, with A, B and C, B gives C and C
        /// gives A. For an empty enum the input comes back unchanged.
        /// </summary>
        private Enum EnumValueSelector<T>(Enum value)
        {
            bool next = false;
            bool first = true;
            Enum result = value;
            foreach (Enum mode in Enum.GetValues(typeof(T)))
            {
                if (first)
                {
                    result = mode;
                    first = false;
                }
                if (next)
                {
                    return mode;
                }
                next = value.Equals(mode);
            }
            return result;
        }
    }
}
