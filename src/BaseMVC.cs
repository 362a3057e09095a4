/*
 * Base controller shared by the indicators' model-view classes. It holds the current selection,
 * the last render arguments, the settings window, a WinForms popup label and the owning indicator,
 * and it leaves model building, view refresh, market-data handling and hit-testing to subclasses.
 * PrepareViewModel runs the build sequence: force-add, a forced model rebuild, then a view
 * refresh. Mouse moves hit-test visuals under Indicator.Sync and show their popup text. Chart
 * refreshes are coalesced through a flag that InvalidateChart sets and TryRefreshChart clears.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelreVan
{
	public abstract class BaseMVC : IDisposable, IController, IIndicatorMVC
	{
		IViewItem _Selected;
		public IViewItem Selected
		{
			get { return _Selected; }
			protected set { _Selected = value; }
		}

		ControlState _ControlState;
		public ControlState ControlState
		{
			get { return _ControlState; }
			protected set { _ControlState = value; }
		}

		RenderArgs _RenderArgs;
		public RenderArgs RenderArgs
		{
			get { return _RenderArgs; }
			protected set { _RenderArgs = value; }
		}

		Window _SettingsForm;
		public Window SettingsForm
		{
			get { return _SettingsForm; }
			protected set { _SettingsForm = value; }
		}

		System.Windows.Forms.Label _PopupControl;
		public System.Windows.Forms.Label PopupControl
		{
			get { return _PopupControl; }
			protected set { _PopupControl = value; }
		}

		IIndicator _Indicator;
		public IIndicator Indicator
		{
			get { return _Indicator; }
			private set { _Indicator = value; }
		}

		List<ISimpleVisual> _PopupInfosPrev;
		protected KeyTranslatorBase keyTranslator;
		protected ChartHintBase chartHint;

		/// <summary>
		/// Sets RenderArgs to a fresh instance so it is never null before the first Render call. It
		/// also installs a default key translator, which subclasses may replace.
		/// </summary>
		public BaseMVC(IIndicator Indicator)
		{
			RenderArgs = new RenderArgs();
			this.Indicator = Indicator;
			keyTranslator = new KeyTranslator();
		}

		public abstract void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);

        /// <summary>
        /// Set by InvalidateChart and cleared by TryRefreshChart, so any number of invalidations
        /// between two polls cause one RefreshChart call.
        /// </summary>
        bool invalidateChart;

        /// <summary>
        /// Only the chart hint is released here; an override should call this base method so the
        /// hint's timer is still disposed.
        /// </summary>
        public virtual void Dispose()
        {
			if (chartHint != null)
				chartHint.Dispose();
		}

		public abstract void RefreshModel(RefreshModelArgs args);
		public abstract void RefreshView();

		public abstract void OnQuote(QuoteEventArgs e);
		public abstract void OnExecution(ExecutionEventArgs e);
		public abstract void OnMarketDepth(object e);
		public abstract void OnCalculateMinMax(int fromIndex, int toIndex);

        #region Settings Form

        public abstract void RenderTargetChanged();

        public abstract void CreateSettingsForm();

		/// <summary>
		/// Toolbar button text for the indicator's visible and hidden states; UIVisibleClick swaps
		/// between them.
		/// </summary>
		static readonly string SHOW = "<)", HIDE = "-)";

        /// <summary>
        /// Builds the UI only when the indicator has a presentation control. The popup label starts
        /// hidden at 1x1 with AutoSize on, so it grows to fit its text later. Two toolbar buttons
        /// are created: a visibility toggle and one labelled with the indicator name that opens the
        /// settings form.
        /// </summary>
        public virtual void InitializeControls()
		{
            if (Indicator.HasPresentationControl)
			{
				PopupControl = new System.Windows.Forms.Label();
				PopupControl.Visible = false;
				PopupControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
				PopupControl.Size = new System.Drawing.Size(1, 1);
				PopupControl.AutoSize = true;

				Indicator.ToolbarButtons = new ToolbarButtonDescriptor[2];
				Indicator.ToolbarButtons[0] = new ToolbarButtonDescriptor() { Text = Indicator.Visible ? SHOW : HIDE, Handler = UIVisibleClick };
				Indicator.ToolbarButtons[1] = new ToolbarButtonDescriptor() { Text = Indicator.IndicatorName() + "  ", Handler = UISettingsClick };
			}
		}

        public void InvalidateChart()
        {
			invalidateChart = true;
        }

        public void TryRefreshChart()
        {
			if (invalidateChart)
            {
				invalidateChart = false;
				Indicator.RefreshChart();
			}
        }

		/// <summary>
		/// Fixed order: ForceAddToModel first, so its data is present before RefreshModel rebuilds
		/// with BuildModel and ForceRefresh, and RefreshView runs last on the rebuilt model.
		/// </summary>
		public virtual void PrepareViewModel()
		{
			ForceAddToModel();
			RefreshModel(new RefreshModelArgs() { Action = RefreshModelAction.BuildModel | RefreshModelAction.ForceRefresh });
			RefreshView();
		}

		public virtual bool CheckInternalModelIncrementallyRefresh(bool firstTickOfBar)
		{
			return false;
		}

		public virtual void ForceAddToModel()
		{
		}

		/// <summary>
		/// The hint is drawn only while ShowHint is true. The arguments are stored whether or not a
		/// hint is drawn, so RenderArgs always holds the last render call.
		/// </summary>
		public virtual void Render(RenderArgs e)
		{
			if (Indicator.ShowHint == true)
			{
				if (chartHint != null)
					chartHint.Render(e);
			}
			RenderArgs = e;
		}

		/// <summary>
		/// Toggles indicator visibility. The button caption is updated only when the sender is a
		/// WPF Button, and a forced chart refresh follows in either case.
		/// </summary>
		public void UIVisibleClick(object sender, EventArgs e)
		{
            Indicator.Visible = !Indicator.Visible;
            if (sender is Button)
			    (sender as Button).Content = Indicator.Visible ? SHOW : HIDE;
			Indicator.ForceRefreshChart();
		}

		/// <summary>
		/// CreateSettingsForm must assign SettingsForm, otherwise Show is called on null.
		/// </summary>
		public void UISettingsClick(object sender, EventArgs e)
		{
			CreateSettingsForm();
			SettingsForm.Show();
		}

		#endregion

		/// <summary>
		/// The hint timer starts only when CheckHint allows it and a hint exists; the view is
		/// refreshed in either case.
		/// </summary>
		public virtual void OnStartup()
		{
			if (CheckHint())
			{
				if (chartHint != null)
					chartHint.Show();
			}
			RefreshView();
		}

		/// <summary>
		/// The settings window is closed through the indicator's dispatcher, because a WPF window
		/// must be closed on the thread that owns it.
		/// </summary>
		public virtual void OnTermination()
		{
            if (SettingsForm != null)
			    Indicator.__Dispatcher.InvokeAsync(() => SettingsForm.Close());

			HidePopupControl();
		}

		#region UI

		public void DisposeSettingsForm()
		{
            if (SettingsForm != null)
				SettingsForm = null;
		}

        public void ApplySettingsToForm()
		{
		}

		public void ApplySettingsToIndicator()
		{
		}

		#endregion

		public virtual bool CheckHint()
		{
			return true;
		}

		public virtual void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		/// <summary>
		/// Shows popup text for the visuals under the cursor, but only when the indicator is
		/// visible, popup info is enabled and a popup label exists. If the hit set has the same
		/// count as before and no earlier item is missing, the text is reused: the label moves to
		/// the cursor, or is hidden when the set is empty. Otherwise the text is rebuilt from each
		/// visual's ToPopupString, one per line. For example, two hits A and B give
		/// "A-text\nB-text".
		/// </summary>
		public virtual void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (Indicator.Visible == true)
			{
                if (Indicator.__ShowPopupInfo == true)
                {
                    if (PopupControl != null)
                    {
                        var pos = GetPosition(e);
						var visuals = new List<ISimpleVisual>();
                        VisualsAtPositionThreadSafe(pos, visuals);
                        if (_PopupInfosPrev != null && _PopupInfosPrev.Count == visuals.Count && (_PopupInfosPrev.Except(visuals)).Any() == false)
                        {
                            _PopupInfosPrev = visuals;
                            if (_PopupInfosPrev.Count > 0)
                            {
                                PopupControl.Location = pos;
                            }
                            else
                                PopupControl.Visible = false;
                        }
                        else
                        {
                            _PopupInfosPrev = visuals;
                            String text = "";
                            foreach (ISimpleVisual visual in _PopupInfosPrev)
                            {
                                if (string.IsNullOrEmpty(text) == false)
                                    text += "\n";
                                text += visual.ToPopupString();
                            }
                            if (string.IsNullOrEmpty(text) == false)
                            {
                                PopupControl.Text = text;
                                PopupControl.Location = pos;
                                PopupControl.Visible = true;
                                PopupControl.BringToFront();
                            }
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Runs the subclass hit-test while holding Indicator.Sync, so it does not run at the same
		/// time as other code that locks that object.
		/// </summary>
		public void VisualsAtPositionThreadSafe(System.Drawing.Point pos, List<ISimpleVisual> visuals)
		{
			lock (Indicator.Sync)
			{
				VisualsAtPosition(pos, visuals);
			}
		}

        public void VisualsAtPositionThreadSafe(System.Drawing.Point pos, List<IVisual> visuals)
        {
            lock (Indicator.Sync)
            {
                VisualsAtPosition(pos, visuals);
            }
        }

        public abstract void OnMouseDown(object sender, System.Windows.Input.MouseEventArgs e);
		public abstract void OnMouseUp(object sender, System.Windows.Input.MouseEventArgs e);
		public abstract void OnMouseDoubleClick(object sender, System.Windows.Input.MouseEventArgs e);
		public abstract void OnKeyDown(object sender, KeyEventArgs e);
		public abstract void OnKeyUp(object sender, KeyEventArgs e);

		public abstract void VisualsAtPosition(System.Drawing.Point pos, List<ISimpleVisual> visuals);

		public void HidePopupControl()
		{
			if (PopupControl != null)
				PopupControl.Visible = false;
		}

        public abstract void VisualsAtPosition(System.Drawing.Point pos, List<IVisual> visuals);
		public abstract System.Drawing.Point GetPosition(object e);
	}

	/// <summary>
	/// Passed to RefreshModel. Action holds flags that can be combined, as in PrepareViewModel.
	/// </summary>
	public class RefreshModelArgs
	{
		public RefreshModelAction Action;
		public ExecutionEventArgs ExecutionEventArgs;
	}
}
