/*
 * Checks the CanCodingLib facade through ICanCoding: a message reads and writes the caller's
 * signal objects, removing a message frees its name, and getLastError is set by a failed create
 * and cleared by a later successful one.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace torneTec.CanCodingLib.Tests
{
    public class CanCodingLibTests
    {
        /// <summary>
        /// Signals here are unsigned Intel_Standard with factor 1, offset 0 and two bytes, so raw
        /// and physical values are equal.
        /// </summary>
        private static DBCSignals Signal(string name, byte bitStart, byte bitCount)
        {
            return new DBCSignals(name, Constants.stStandard, 0, bitStart, bitCount,
                Constants.SignalType.Intel_Standard, 0, 1, 0, 2);
        }

        [Fact]
        public void CreatedMessageKeepsTheCallersSignals()
        {
            DBCSignals speed = Signal("Speed", 0, 8);
            DBCSignals gear = Signal("Gear", 8, 4);
            ICanCoding coding = new CanCodingLib();
            coding.CreateMessage("Drive", new object[] { speed, gear });

            // In the two-byte Intel layout Speed's bits 0-7 land in the high byte and Gear's in
            // the low, giving 0x2105; EncodeSignal sets only Gear's bits.
            speed.PhysicalValue = 0x21;
            gear.PhysicalValue = 5;
            Assert.Equal(0x2105UL, coding.EncodeMessage("Drive"));
            Assert.Equal(0x0005UL, coding.EncodeSignal("Drive", "Gear"));

            coding.DecodeMessage("Drive", 0x7F03);
            Assert.Equal(127, speed.PhysicalValue);
            Assert.Equal(3, gear.PhysicalValue);
            Assert.Throws<KeyNotFoundException>(() => coding.EncodeSignal("Drive", "Brake"));
        }

        [Fact]
        public void RemovedMessageIsGoneAndItsNameFree()
        {
            ICanCoding coding = new CanCodingLib();
            coding.CreateMessage("Drive", new object[] { Signal("Speed", 0, 8) });
            coding.RemoveMessage("Drive");

            Assert.Throws<KeyNotFoundException>(() => coding.EncodeMessage("Drive"));
            coding.CreateMessage("Drive", new object[] { Signal("Gear", 8, 4) });
            // The new Gear was given no physical value and encodes as 0 under the reused name.
            Assert.Equal(0UL, coding.EncodeSignal("Drive", "Gear"));
        }

        [Fact]
        public void LastErrorTellsOfTheLastFailedCreate()
        {
            ICanCoding coding = new CanCodingLib();
            coding.CreateMessage("Drive", new object[] { Signal("Speed", 0, 8) });
            Assert.Equal("", coding.getLastError());

            Assert.Throws<ArgumentException>(() => coding.CreateMessage("Drive", new object[] { }));
            Assert.NotEqual("", coding.getLastError());

            // A new name with an empty signal array succeeds and clears the earlier text.
            coding.CreateMessage("Brake", new object[] { });
            Assert.Equal("", coding.getLastError());
        }
    }
}
