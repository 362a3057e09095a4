using System;
using System.Drawing;
using Xunit;

namespace TelreVan.NT8.Tests
{
    public class CoreTests
    {
        [Fact]
        public void ValueToAlphaScalesInsideTheRangeAndMarksExtremes()
        {
            bool extreme;
            Assert.Equal(30, TelreVan.Helper.ValueToAlpha(10, 100, 5, 100, 30, 240, out extreme));
            Assert.False(extreme);
            // min 0, max 11, value 5: t = 5/10, halfway between 30 and 240.
            Assert.Equal(135, TelreVan.Helper.ValueToAlpha(0, 11, 5, 11, 30, 240, out extreme));
            Assert.False(extreme);
            Assert.Equal(240, TelreVan.Helper.ValueToAlpha(0, 11, 11, 11, 30, 240, out extreme));
            Assert.True(extreme);
            // Above the range the alpha scales again up to the maximum value.
            Assert.Equal(135, TelreVan.Helper.ValueToAlpha(0, 10, 15, 21, 30, 240, out extreme));
            Assert.True(extreme);

            Color c = TelreVan.Helper.ValueToColor(Color.Red, Color.Blue, 0, 10, 20, 40, 30, 240);
            Assert.Equal(Color.Blue.ToArgb() & 0xFFFFFF, c.ToArgb() & 0xFFFFFF);
            Assert.Equal(Color.Red.ToArgb() & 0xFFFFFF, TelreVan.Helper.ValueToColor(Color.Red, Color.Empty, 0, 10, 20, 40, 30, 240).ToArgb() & 0xFFFFFF);
        }

        [Fact]
        public void LevelKeysTranslateToWindowsKeys()
        {
            var translator = new KeyTranslator();
            Assert.Equal(System.Windows.Input.Key.LeftShift, translator.ToWindowsKey(KeyBase.LeftShift));
            Assert.Equal(System.Windows.Input.Key.LeftAlt, translator.ToWindowsKey(KeyBase.LeftAlt));
            Assert.Equal(System.Windows.Input.Key.RightCtrl, translator.ToWindowsKey(KeyBase.RightCtrl));
            Assert.Equal(System.Windows.Input.Key.None, translator.ToWindowsKey((KeyBase)99));
        }

        private class LevelAlert : AlertBase { public LevelAlert() : base(null, null) { } }

        private class Level : LevelBase
        {
            public Level(double value, LevelDirection direction, AlertEvent e) : base(null, null, value) { Direction = direction; Event = e; Alert = new LevelAlert(); }
            public override void OnTermination() { }
            public override void RenderTargetChanged() { }
            public override void AssignStop(ChartTimePoint stop) { }
            public override void Alarm(DateTime time) { }
            public override void OpenUI(Point location) { }
            public override void HideUI() { }
            public override object GetBoundsDx() { return null; }
            public override void CalcBounds(RenderArgs e) { }
            public override string ToPopupString() { return ""; }
        }

        [Fact]
        public void LevelAlertArmsOnTheExpectedSideAndFiresOnCrossOrTouch()
        {
            var t = DateTime.Today;
            var up = new Level(100, LevelDirection.Up, AlertEvent.LevelCross);
            Assert.False(up.CheckAlert(101, t));     // above a resistance level: not armed
            Assert.False(up.CheckAlert(99, t));      // approaches from below: armed
            Assert.False(up.CheckAlert(100, t));     // a touch does not fire a cross alert
            Assert.True(up.CheckAlert(100.5, t));    // crosses

            var touch = new Level(100, LevelDirection.Down, AlertEvent.LevelTouch);
            Assert.False(touch.CheckAlert(102, t));
            Assert.True(touch.CheckAlert(100, t));

            var both = new Level(100, LevelDirection.UpDown, AlertEvent.LevelCross);
            Assert.False(both.CheckAlert(98, t));
            Assert.False(both.CheckAlert(99, t));    // prevValue below: armed from below
            Assert.True(both.CheckAlert(101, t));
            both.AssignValue(105);                   // moved: the approach to the old value does not arm it
            Assert.False(both.CheckAlert(104, t));
        }
    }
}
