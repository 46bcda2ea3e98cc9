/*
 * Tests the static response helpers of Pump4000Utilities. They pull int, string, time and
 * composition values from "Name=value" reply text, turn reference seconds into dates, and turn hex
 * characters or four-byte groups into integers. The tests also check that input of the wrong shape
 * gives null rather than an exception.
 */
using System;
using Mivotor.Pump4000Utils;
using Xunit;

namespace Pump4000Utils.Tests
{
    public class ResponseTests
    {
        [Fact]
        public void ResponsesAreParsed()
        {
            Assert.Equal(42, Pump4000Utilities.GetIntParameterFromResponse("Flow=42\n"));
            // Index 1 picks the second comma-separated value.
            Assert.Equal(2, Pump4000Utilities.GetIntParameterFromResponse("X=1,2,3", 1));
            // One quoted list is split at its commas, giving the same result as separately quoted
            // items.
            Assert.Equal(new[] { "A", "B" }, Pump4000Utilities.GetStringParametersFromResponse("Id=\"A,B\"\n"));
            Assert.Equal(new[] { "A", "B", "C" }, Pump4000Utilities.GetStringParametersFromResponse("Id=\"A\",\"B\",\"C\"\n"));
            Assert.Equal(new TimeSpan(1, 30, 15), Pump4000Utilities.GetTimeFromResponse("T=01:30:15\n"));
            // Each listed value is divided by 2 (20→10, 30→15, 10→5), and the first element is the
            // remainder to 100 (100-30=70).
            Assert.Equal(new[] { 70.0, 10, 15, 5 }, Pump4000Utilities.GetCompositionFromResponse("P.GradBCD=20,30,10", 2));
        }

        [Fact]
        public void DatesAndRawDataAreConverted()
        {
            // 86400 seconds is one day after the 1970-01-01 reference.
            Assert.Equal("1970-01-02", Pump4000Utilities.GetDateFormatFromReferenceSeconds(86400));
            Assert.Equal(255, Pump4000Utilities.ConvertToInteger("00FF".ToCharArray(), 0));
            // Each four bytes form one big-endian signed value: 0,0,1,2 is 258 and four 255s are
            // -1.
            Assert.Equal(new[] { 258, -1 }, Pump4000Utilities.ConvertByteArrayToIntArray(new byte[] { 0, 0, 1, 2, 255, 255, 255, 255 }));
        }

        [Fact]
        public void UnreadableResponsesGiveNull()
        {
            // A two-value list read without an index gives null, and so does index 2, which is
            // past its end.
            Assert.Null(Pump4000Utilities.GetIntParameterFromResponse("X=1,2"));
            Assert.Null(Pump4000Utilities.GetIntParameterFromResponse("X=1,2", 2));
            Assert.Null(Pump4000Utilities.GetIntParameterFromResponse("no value"));
            Assert.Null(Pump4000Utilities.GetTimeFromResponse("T=12"));
            // A divisor of 0, an empty value, only two values, or a name other than GradBCD each
            // give null.
            Assert.Null(Pump4000Utilities.GetCompositionFromResponse("P.GradBCD=20,30,10", 0));
            Assert.Null(Pump4000Utilities.GetCompositionFromResponse("P.GradBCD=20,,10", 1));
            Assert.Null(Pump4000Utilities.GetCompositionFromResponse("P.GradBCD=20,30", 1));
            Assert.Null(Pump4000Utilities.GetCompositionFromResponse("P.Flow=20,30,10", 1));
        }

        [Fact]
        public void TimesOfADayOrMoreCarryIntoDays()
        {
            // The second value, 25:30, is read as 25 hours 30 minutes, which carries into 1 day
            // 1:30:00.
            Assert.Equal(new TimeSpan(1, 1, 30, 0), Pump4000Utilities.GetTimeFromResponse("T=01:00,25:30", 1));
        }

        [Fact]
        public void UnusableDatesAndRawDataGiveNull()
        {
            // A reference time of 0 seconds gives no date.
            Assert.Null(Pump4000Utilities.GetDateFormatFromReferenceSeconds(0));
            Assert.Null(Pump4000Utilities.GetDateFormatFromString("tomorrow"));
            // Exactly four hex digits are needed, so three characters or a non-hex G give null.
            Assert.Null(Pump4000Utilities.ConvertToInteger("0FF".ToCharArray(), 0));
            Assert.Null(Pump4000Utilities.ConvertToInteger("00FG".ToCharArray(), 0));
            // Three bytes do not fill a group of four.
            Assert.Null(Pump4000Utilities.ConvertByteArrayToIntArray(new byte[] { 1, 2, 3 }));
        }
    }
}
