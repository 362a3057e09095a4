/*
 * Lets the user add, remove, drag and resize levels with the mouse and two configured keys. It
 * forwards termination, rendering and render-target changes to every level and checks each level
 * for alerts on real-time executions. Key events record whether the add/remove and modify keys are
 * held. Mouse down either starts an action on the level under the cursor or adds a new one. A drag
 * or resize stays active through mouse up and follows mouse moves until the next left click
 * applies it. A plain click opens the level's UI on mouse up. Derived classes supply how an x
 * position maps to a stop time.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace TelreVan
{
    public abstract class LevelsBaseMVC : BaseMVC
  {
        /// <summary>
        /// Set to null in Dispose.
        /// </summary>
        protected Dictionary<float, double> grid;

        /// <summary>
        /// Levels are added and removed in this class only in OnMouseDown.
        /// </summary>
        protected List<LevelBase> levels;

        private double dragStartValue;
        /// <summary>
        /// Not null only while controlState is Moving or Resizing; a second left click clears it.
        /// </summary>
        private LevelBase activeLevel;
        /// <summary>
        /// Removing and AddingClick1 last only until the next mouse up; Moving and Resizing last
        /// until the next left click.
        /// </summary>
        private ControlState controlState;
        private bool addRemoveKeyDown;
        private bool modifyKeyDown;
        private bool leftButtonDown;
        /// <summary>
        /// Turned off by the click that ends a drag or resize, and turned back on at every mouse
        /// up.
        /// </summary>
        private bool canOpenUI;
        /// <summary>
        /// Turns an x pixel into a stop time for the level being resized.
        /// </summary>
        protected abstract DateTime CalcLevelStopTime(LevelBase level, int x);
        #region Constructor/Destructor
        public LevelsBaseMVC(IIndicator Indicator)
            
            : base(Indicator)
        {
            this.canOpenUI = true;
            this.grid = new Dictionary<float, double>();
            this.levels = new List<LevelBase>();
        }

        #region Dispose pattern
        /// <summary>
        /// Only grid is cleared here; levels stay in place.
        /// </summary>
        public override void Dispose()
        {
            this.grid = null;
            base.Dispose();
        }
        #endregion
        #endregion

        #region Methods
        public override void OnTermination()
        {
            if (this.levels != null)
                foreach (LevelBase level in this.levels)
                    level.OnTermination();
            base.OnTermination();
        }

        /// <summary>
        /// Alerts run only in real time, with each level checked against each execution in list
        /// order.
        /// </summary>
        public override void OnExecution(ExecutionEventArgs e)
        {
            if (Indicator.IsRealtime && this.levels != null)
                foreach (LevelBase level in levels)
                    if (CheckAlert(level, e))
                        level.Alarm(e.Time);
        }

        /// <summary>
        /// Overridable hook; by default it passes the execution's price and time to the level.
        /// </summary>
        protected virtual bool CheckAlert(LevelBase level, ExecutionEventArgs e)
        {
            return level.CheckAlert(e.Price, e.Time);
        }

        public override void Render(RenderArgs e)
        {
            base.Render(e);

            if (this.levels != null)
                foreach (LevelBase level in this.levels)
                    level.Render(e);
        }

        public override void RenderTargetChanged()
        {
            if (this.levels != null)
                foreach (LevelBase level in this.levels)
                    level.RenderTargetChanged();
        }

        public void HideLevelsUI()
        {
            if (this.levels != null)
                foreach (LevelBase level in this.levels)
                    level.HideUI();
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// While a level is active, mouse moves belong to it and the base handler is skipped; any
        /// exception goes to HandleThrowExceptionAndTerminate.
        /// </summary>
        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (Indicator.Visible)
            {
                try
                {
                    
                    if (activeLevel != null)
                    {
                        Point position = GetPosition(e);
                        switch (controlState)
                        {
                            case ControlState.Moving:
                                // AssignValue also re-picks the direction and rearms the alert on
                                // every move.
                                activeLevel.AssignValue(((ILevelsIndicator)Indicator).GetLevelValueByY(position.Y));
                                Indicator.RefreshChart();
                                
                                break;
                            case ControlState.Resizing:
                                // A BarIdx of -1 marks a stop to the right of the chart's right
                                // edge.
                                activeLevel.AssignStop(new ChartTimePoint
                                {
                                    Time = CalcLevelStopTime(activeLevel, position.X),
                                    BarIdx = position.X <= Indicator.GetChartRight() ? Indicator.GetBarIdxByX(position.X) : -1
                                });
                                Indicator.RefreshChart();

                                break;
                        }
                        return;
                    }
                    else
                        base.OnMouseMove(sender, e);
                    
                }
                catch (Exception ex)
                {
                   Indicator.HandleThrowExceptionAndTerminate(ex);
                }
                return;
            }
            
            
        }

        /// <summary>
        /// Handles the left click in this order: hide any level UI, finish an active drag or
        /// resize, otherwise act on the level under the cursor or add a new one.
        /// </summary>
        public override void OnMouseDown(object sender,MouseEventArgs e)
        {
            if (Indicator.Visible)
            {
                // A right click clears this flag, so the following mouse up is ignored.
                leftButtonDown = e.LeftButton == MouseButtonState.Pressed;// if clicked on left mouse button
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    try
                    {
                        // Hide UI where click was 
                        HideLevelsUI();

                        Point position = GetPosition(e);
                        
                        // This left click ends the action: the level gets its final position
                        // before the state goes back to None.
                        if (activeLevel != null)
                        {
                            if (controlState == ControlState.Moving || controlState == ControlState.Resizing)
                            {
                                switch (controlState)
                                {
                                    case ControlState.Moving:
                                        activeLevel.AssignValue(((ILevelsIndicator)Indicator).GetLevelValueByY(position.Y));
                                        break;
                                    case ControlState.Resizing:
                                        activeLevel.AssignStop(new ChartTimePoint
                                        {
                                            Time = CalcLevelStopTime(activeLevel, position.X),
                                            BarIdx = position.X <= Indicator.GetChartRight() ? Indicator.GetBarIdxByX(position.X) : -1
                                        });
                                        break;
                                }
                                // Stops the mouse-up from opening the level UI after a drag or
                                // resize.
                                canOpenUI = false;
                                activeLevel = null; // forbid for drag existing level another intend
                                controlState = ControlState.None;
                                Indicator.RefreshChart();
                               
                                return;
                            }
                        }
                        // With levels turned off, a left click can only finish an action already
                        // in progress.
                        if (((ILevelsIndicator)Indicator).LevelsEnabled)
                        {
                            LevelBase level;
                            IVisual visual;
                            FindLevelAtPosition(position, out level, out visual);
                            // A hit acts only when the controller is idle; a removal, resize or
                            // drag is chosen by the keys held, in that order of priority.
                            if (level != null)
                            {
                                // control levels removing availability
                                if (controlState == ControlState.None)
                                {
                                    // Removing keeps the mouse up from opening a UI; by then the
                                    // level is also gone from the hit list.
                                    if (addRemoveKeyDown) // Remove level
                                    {
                                        levels.Remove(level);
                                        controlState = ControlState.Removing;
                                        Indicator.RefreshChart();
                                    }
                                    else if (modifyKeyDown) //resize level
                                    {
                                        // The resize starts and the first stop is applied right
                                        // away at the click position.
                                        activeLevel = level;
                                        controlState = ControlState.Resizing;
                                        activeLevel.AssignStop(new ChartTimePoint
                                        {
                                            Time = CalcLevelStopTime(level, position.X),
                                            BarIdx = position.X <= Indicator.GetChartRight() ? Indicator.GetBarIdxByX(position.X) : -1
                                        });
                                        Indicator.RefreshChart();
                                    }
                                    else if (level.IsInDragBounds(position.X, position.Y)) // drag level
                                    {
                                        // Dragging starts only inside the drag bounds; the value
                                        // changes only once the mouse moves.
                                        dragStartValue = level.Value;
                                        activeLevel = level;
                                        controlState = ControlState.Moving;
                                    }
                                }
                            }
                            else if (addRemoveKeyDown)  //adding level availability
                            {
                                // add level
                                LevelBase newLevel = CreateLevel(visual, position.Y);
                                // The topmost visual becomes the owner. A null level, or one whose
                                // Value equals an existing level's Value, is not added.
                                if (newLevel != null && levels.Where(item => item.Value == newLevel.Value).Count() == 0)
                                {
                                    levels.Add(newLevel);
                                    // Keeps the mouse up from opening a UI for the newly added
                                    // level.
                                    controlState = ControlState.AddingClick1;
                                    Indicator.RefreshChart();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Indicator.HandleThrowExceptionAndTerminate(ex);
                    }
                }
            }
           
            
        }

        /// <summary>
        /// Acts only when the matching mouse down used the left button.
        /// </summary>
        public override void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (Indicator.Visible && leftButtonDown)
            {
                Point position = GetPosition(e);
                
                LevelBase level;
                IVisual visual;
                FindLevelAtPosition(position, out level, out visual);
                
                // The UI opens asynchronously on the dispatcher, and only for a plain click on a
                // level while idle.
                if (level != null && controlState == ControlState.None && canOpenUI)
                    Indicator.__Dispatcher.InvokeAsync(() => level.OpenUI(position));
               
                

                // Only the mouse up right after a finished drag or resize is blocked from opening
                // the UI.
                canOpenUI = true;
                // Moving and Resizing last past mouse up, so the level follows the cursor until
                // the next click.
                if (controlState != ControlState.Resizing && controlState != ControlState.Moving)
                {
                    controlState = ControlState.None;
                }
              

            }
          

        }
        

        public override void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        public override void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Indicator.Visible)
            {
                // Both flags are read from the current keyboard state, not from the key in the
                // event, so each key event updates both keys.
                addRemoveKeyDown = e.KeyboardDevice.IsKeyDown((Key)keyTranslator.ToWindowsKey(((ILevelsIndicator)Indicator).AddRemoveLevelKey));
                modifyKeyDown = e.KeyboardDevice.IsKeyDown((Key)keyTranslator.ToWindowsKey(((ILevelsIndicator)Indicator).ModifyLevelKey));
                if (e.KeyboardDevice.IsKeyDown(Key.Escape))
                    HideLevelsUI();
            }
        }

        public override void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (Indicator.Visible)
            {
                addRemoveKeyDown = e.KeyboardDevice.IsKeyDown((Key)keyTranslator.ToWindowsKey(((ILevelsIndicator)Indicator).AddRemoveLevelKey));
                modifyKeyDown = e.KeyboardDevice.IsKeyDown((Key)keyTranslator.ToWindowsKey(((ILevelsIndicator)Indicator).ModifyLevelKey));
            }
        }
        #endregion

        #region Other
        /// <summary>
        /// Turns the y pixel into a level value and asks the indicator to build the level.
        /// </summary>
        public virtual LevelBase CreateLevel(IVisual owner, int y)
        {    
           return ((ILevelsIndicator)Indicator).CreateLevel(owner, ((ILevelsIndicator)Indicator).GetLevelValueByY(y), false);
        }

        /// <summary>
        /// The base class is not called; only levels that report a hit at the point are added.
        /// </summary>
        public override void VisualsAtPosition(Point pos, List<IVisual> visuals)
        {
            if (levels != null)
                foreach (LevelBase level in levels)
                    if (level.IsInside(pos.X, pos.Y))
                        visuals.Add(level);
        }

        /// <summary>
        /// The last visual in the hit list is treated as the topmost: visual is the last entry of
        /// any kind, and level is the last entry that is a LevelBase.
        /// </summary>
        private void FindLevelAtPosition(Point point, out LevelBase level, out IVisual visual)
        {
            List<IVisual> visuals = new List<IVisual>();

            VisualsAtPositionThreadSafe(point, visuals);
            visual = visuals.Count > 0 ? visuals[visuals.Count - 1] : null;

            var levels = visuals.Where(item => item is LevelBase).ToList();
            level = levels.Count > 0 ? levels[levels.Count - 1] as LevelBase : null;
        }
        #endregion
    }
}
