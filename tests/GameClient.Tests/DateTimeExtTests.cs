using System;
using Xunit;

namespace GameClient.Tests
{
    public class DateTimeExtTests
    {
        [Fact]
        public void ToDateTime_GivesLocalTime_AndRoundTrips()
        {
            long stamp = 1700000000L;
            DateTime local = stamp.ToDateTime();

            Assert.Equal(DateTimeKind.Local, local.Kind);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), local.ToUniversalTime());
            Assert.Equal(stamp, local.ToTimeStamp());
            Assert.Equal(stamp, DateTimeExt.ToTimeStamp(DateTimeExt.ToDateTime(stamp)));
        }

        [Fact]
        public void GetDayOfWeek_CountsMondayAsOneAndSundayAsSeven()
        {
            Assert.Equal(1, new DateTime(2024, 1, 1).GetDayOfWeek());
            Assert.Equal(6, new DateTime(2024, 1, 6).GetDayOfWeek());
            Assert.Equal(7, new DateTime(2024, 1, 7).GetDayOfWeek());
        }
    }
}
