using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;
using StrategyParameter = TelreVan.NT8.StrategyConstructor.ParameterInfo;

namespace TelreVan.NT8.Tests
{
    public class UiTests
    {
        [Fact]
        public void IntegerListConvertersOfferTheirValues()
        {
            Assert.Equal(new[] { 0, 1, 2 }, new FootprintDecimalPlacesCollectionConverter().GetStandardValues().Cast<int>());
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, new TriangleLineThicknessCollectionConverter().GetStandardValues().Cast<int>());
            // The saturation preset properties are [Range(1, 4)].
            Assert.Equal(new[] { 1, 2, 3, 4 }, new SaturationPresetCollectionConverter().GetStandardValues().Cast<int>());

            int[] dividers = new FootprintDividersCollectionConverter().GetStandardValues().Cast<int>().ToArray();
            Assert.Equal(10, dividers.Length);
            Assert.Equal(1, dividers[0]);
            Assert.Equal(1000000000, dividers[9]);
            Assert.All(dividers.Skip(1).Select((v, i) => v / dividers[i]), ratio => Assert.Equal(10, ratio));
        }

        [Fact]
        public void IntegerListConvertersTakeTypedNumbersOutsideTheList()
        {
            TypeConverter converter = new TriangleLineThicknessCollectionConverter();
            Assert.True(converter.GetStandardValuesSupported());
            Assert.False(converter.GetStandardValuesExclusive());
            Assert.True(converter.CanConvertFrom(typeof(string)));
            Assert.Equal(3, converter.ConvertFrom("3"));
            Assert.Equal(7, converter.ConvertFrom("7"));
            Assert.Equal(-1, converter.ConvertFromInvariantString("-1"));
        }

        [Fact]
        public void IntegerListConvertersRejectTextThatIsNoInt32()
        {
            TypeConverter converter = new FootprintDecimalPlacesCollectionConverter();
            Assert.Throws<FormatException>(() => converter.ConvertFrom("two"));
            Assert.Throws<OverflowException>(() => converter.ConvertFrom("2147483648"));
            Assert.False(converter.CanConvertFrom(typeof(int)));
            Assert.Throws<NotSupportedException>(() => converter.ConvertFrom(2));
        }

        [Fact]
        public void SeriesCountsAgoBackFromTheNewestKey()
        {
            var series = new Series<double>();
            series.SetAgo(0, 1.5);
            Assert.Equal(1.5, series[0]);

            series[5] = 2.5;
            series[3] = 3.5;
            series.SetAgo(1, 4.5);
            Assert.Equal(2.5, series.GetAgo(0));
            Assert.Equal(4.5, series.GetAgo(1));
            Assert.Equal(3.5, series.GetAgo(2));
            Assert.Throws<KeyNotFoundException>(() => series.GetAgo(3));
            Assert.Throws<InvalidOperationException>(() => new Series<int>().GetAgo(0));
        }

        [Fact]
        public void ParameterInfoKeepsOnlySystemTypesThroughXml()
        {
            var serializer = new XmlSerializer(typeof(StrategyParameter));
            Func<StrategyParameter, StrategyParameter> roundTrip = p =>
            {
                var writer = new StringWriter();
                serializer.Serialize(writer, p);
                return (StrategyParameter)serializer.Deserialize(new StringReader(writer.ToString()));
            };

            StrategyParameter period = roundTrip(new StrategyParameter { Name = "Period", Type = typeof(int), GroupName = "Signal", DisplayName = "Bars" });
            Assert.Equal(typeof(int), period.Type);
            Assert.Equal("Period", period.Name);
            Assert.Equal("Signal", period.GroupName);
            Assert.Equal("Bars", period.DisplayName);

            Assert.Null(roundTrip(new StrategyParameter { Name = "Side", Type = typeof(TradeSide) }).Type);
        }
    }
}
