using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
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

        class ProfilesModel : ChartProfilesModel
        {
            ProfilesModel() : base(null, null, -1) { }
            public static bool NewWeek(DateTime prior, DateTime current) { return __isNewWeek(prior, current); }

            // The constructor reads the indicator's settings, and no indicator loads here.
            public static ProfilesModel Custom(IModelItem2 last)
            {
                var model = (ProfilesModel)FormatterServices.GetUninitializedObject(typeof(ProfilesModel));
                model.Creation = ProfileCreation.Custom;
                model.IsExternalData = true;
                model.State = ModelState.ProcessingData;
                model.dataEventSubscribers = new List<IModelItem2>();
                model.dataEventSubscribersLock = new object();
                model.Last = last;
                return model;
            }
        }

        class Receiver : IModelItem2
        {
            public int Events;
            public int Id { get; set; }
            public Model Model { get; set; }
            public IViewItem ViewItem { get; set; }
            public bool HasView { get; set; }
            public bool IsEmpty { get { return Events == 0; } }
            public void OnDataEvent(IMarketDataEvent e) { Events++; }
            public void AddDataItem(IDataItem dataItem) { }
            public void AddModelItem(IModelItem2 modelItem) { }
            public void CalculatePerDataEventAttributes(IMarketDataEvent e) { }
            public void CalculatePerDataItemAttributes(IDataItem dataItem) { }
            public void CalculateOptimizedAttributes() { }
            public void CalculatePerBarAttributes() { }
            public void CalculateOverallAttributes() { }
        }

        [Fact]
        public void WeeklyProfilesSplitWhenTheMondayOfTheWeekChanges()
        {
            Assert.True(ProfilesModel.NewWeek(new DateTime(2023, 12, 29), new DateTime(2024, 1, 2)));
            Assert.False(ProfilesModel.NewWeek(new DateTime(2024, 12, 30), new DateTime(2025, 1, 2, 9, 30, 0)));
            Assert.True(ProfilesModel.NewWeek(new DateTime(2024, 3, 10, 23, 0, 0), new DateTime(2024, 3, 11)));
            Assert.False(ProfilesModel.NewWeek(new DateTime(2024, 3, 11), new DateTime(2024, 3, 17, 23, 0, 0)));
        }

        [Fact]
        public void CustomProfilesGetEachLiveTradeOnceAndOnlyWhileDeveloping()
        {
            var closed = new Receiver { Id = 1 };
            var developing = new Receiver { Id = 2 };
            var model = ProfilesModel.Custom(closed);
            model.AddDataEventSubscriber(developing);
            for (int i = 0; i < 3; i++)
                model.OnDataEvent(new ExecutionEventArgs { Price = 100, EffectiveVolume = 1, Side = TradeSide.Ask });

            Assert.Equal(3, developing.Events);
            Assert.Equal(0, closed.Events);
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
