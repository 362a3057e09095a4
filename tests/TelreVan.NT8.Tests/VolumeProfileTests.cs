using System;
using System.Linq;
using Xunit;

namespace TelreVan.NT8.Tests
{
    /// <summary>
    /// The profile rules that load under Mono. Profiles themselves (ProfileBase, Profile2) need an
    /// indicator when made, and no IIndicator can be made here (its members name WPF types).
    /// </summary>
    public class VolumeProfileTests
    {
        class QuarterlyModel : ChartProfilesModel
        {
            QuarterlyModel() : base(null, null, -1) { }
            public static int Quarter(int month) { return __monthToQuarter(month); }
        }

        [Fact]
        public void QuarterlyProfilesSplitAtQuarterMonths()
        {
            Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 3, 3, 3, 4, 4, 4 }, Enumerable.Range(1, 12).Select(QuarterlyModel.Quarter));
        }

        [Fact]
        public void TPOPeriodsTakeTheNextOf52LettersAndWrap()
        {
            var periods = new TPOPeriods(null);
            var open = new DateTime(2024, 3, 4, 9, 30, 0);
            for (int i = 0; i < 53; i++)
                periods.Add(open.AddMinutes(30 * i));

            var letters = periods.Select(p => p.Letter).ToList();
            Assert.Equal('A', letters[0]);
            Assert.Equal('Z', letters[25]);
            Assert.Equal('a', letters[26]);
            Assert.Equal('z', letters[51]);
            Assert.Equal('A', letters[52]);
            Assert.Equal(open.AddMinutes(30 * 52), periods.Last().Open);
        }

        [Fact]
        public void TPOPeriodOpensAtItsFirstPrice()
        {
            var period = new TPOPeriod(0, new DateTime(2024, 3, 4, 9, 30, 0));
            period.Blocks[100.25] = period.Open;
            period.Blocks[100.00] = period.Open.AddMinutes(1);

            Assert.True(period.IsOpen(100.25));
            Assert.False(period.IsOpen(100.00));
        }

        class Settings
        {
            [Model(Profile = ProfileModelAttribute.Stacked)] public int StackedOnly { get; set; }
            [Model] public int Both { get; set; }
            public int Neither { get; set; }
        }

        [Fact]
        public void ModelAttributeTellsWhichProfilesRebuild()
        {
            Assert.False(Model.GetModelAttribute(typeof(Settings), "StackedOnly").Profile.HasFlag(ProfileModelAttribute.Chart));
            Assert.True(Model.GetModelAttribute(typeof(Settings), "StackedOnly").Profile.HasFlag(ProfileModelAttribute.Stacked));
            Assert.True(Model.GetModelAttribute(typeof(Settings), "Both").Profile.HasFlag(ProfileModelAttribute.Chart));
            Assert.Null(Model.GetModelAttribute(typeof(Settings), "Neither"));
            Assert.False(Model.HasModelAttribute(typeof(Settings), "Missing"));
        }
    }
}
