/*
 * A chart level at a Value, with an alert that arms once incoming values reach the chosen side and
 * then fires on a cross or touch. AssignValue moves the level, clears the arming latch, picks Up
 * or Down from the current chart value unless the direction is UpDown, and rearms the alert.
 * CheckAlert is called with each new value. It first decides whether the level is armed, using the
 * side of the value and the last different value, then tests the alert event, and finally records
 * the value. Drawing, stopping, alarming and UI are left to derived classes.
 */
using System;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Data;
using System.Drawing;

namespace TelreVan
{
    public abstract class LevelBase : VisualBase
    {

        private double levelValue;
        public double Value
        {
            get
            {
                return levelValue;
            }
            // Only the constructor and AssignValue change the value.
            private set
            {
                levelValue = value;
            }
        }

        public LevelDuration Duration;
        public LevelDirection Direction;
        public bool DrawOnRightCanvas = true;

        public bool UseAlert = true;
        public AlertEvent Event;
        protected AlertBase Alert;

        /// <summary>
        /// This starts as an empty rectangle that contains no point, so dragging is impossible
        /// until a derived class sets the bounds.
        /// </summary>
        protected RectangleF dragBounds;

        /// <summary>
        /// The last value that differed from Value, used to know which side the price came from.
        /// </summary>
        protected double prevValue;
        /// <summary>
        /// Latched true once price approached from the armed side, and stays set until a new value is assigned.
        /// </summary>
        protected bool canFire = false;

        public abstract void OnTermination();
        public abstract void RenderTargetChanged();
        public abstract void AssignStop(ChartTimePoint stop);
        public abstract void Alarm(DateTime time);
        public abstract void OpenUI(Point location);
        public abstract void HideUI();

        public static int MIN_SPOT_THIKNESS = 6;
        public static int VALUE_MARGIN = 4;
        public static int DRAG_SPOT_WIDTH = 30;

        /// <summary>
        /// The constructor does not call AssignValue, so Direction and prevValue keep their
        /// defaults and the alert is not rearmed.
        /// </summary>
        public LevelBase(ILevelsIndicator Indicator, IVisual Owner, double value)
           
            : base(Indicator, Owner)
        {
            Value = value;
            dragBounds = new RectangleF();
        }

        public virtual void AssignValue(double value)
        {
            Value = prevValue = value;
            canFire = false;
            // Example: a level at 101 with the chart at 100 becomes Up; if the two are equal,
            // Direction is left as it is.
            if (Direction != LevelDirection.UpDown)
            {
                if (value > ((ILevelsIndicator)Indicator).GetCurrentChartValue(value))
                    Direction = LevelDirection.Up;
                else if (value < ((ILevelsIndicator)Indicator).GetCurrentChartValue(value))
                    Direction = LevelDirection.Down;
            }
            // Alert is used without a null check, so a derived class must set it before
            // AssignValue is called.
            Alert.RearmNow();
        }

        public virtual bool CheckAlert(double value, DateTime time)
        {
            bool canAlarm = false;

            // Example with Direction Up, level 100 and a LevelCross event: a value of 99 arms the
            // level without an alarm, and a later 100.5 returns true.
            if (!canFire)
            {
                if (value > Value)
                    canFire = Direction == LevelDirection.Down ||
                        Direction == LevelDirection.UpDown && prevValue < Value;
                else if (value < Value)
                    canFire = Direction == LevelDirection.Up ||
                        Direction == LevelDirection.UpDown && prevValue > Value;
                else
                    canFire = Event == AlertEvent.LevelTouch &&
                        (Direction == LevelDirection.Up && prevValue < value ||
                        Direction == LevelDirection.Down && prevValue > value ||
                        Direction == LevelDirection.UpDown && prevValue != value);

            }
            if (canFire)
                switch (Direction)
                {
                    case LevelDirection.Up:
                        canAlarm = Event == AlertEvent.LevelCross && value > Value ||
                            Event == AlertEvent.LevelTouch && value == Value;
                        break;
                    case LevelDirection.Down:
                        canAlarm = Event == AlertEvent.LevelCross && value < Value ||
                            Event == AlertEvent.LevelTouch && value == Value;
                        break;
                    case LevelDirection.UpDown:
                        canAlarm = Event == AlertEvent.LevelCross && value > Value ||
                            Event == AlertEvent.LevelCross && value < Value ||
                            Event == AlertEvent.LevelTouch && value == Value;
                        break;
                }
            // Values equal to the level leave prevValue as it was, so the side the price came from
            // is still known on the next call.
            if (value != Value)
                prevValue = value;

            return canAlarm;
        }

        public bool IsInDragBounds(float x, float y)
        {
            return dragBounds.Contains(x, y);
        }
    }
}
