/*
 * Tests DBCMessage built through GetDBCMessage: coding all signals, rejecting a repeated signal
 * name, selecting mode-dependent signals by the mode value, keeping bit 0 in eight-byte messages,
 * and applying a changed signal after Update.
 */
using System;
using Xunit;

namespace torneTec.CanCodingLib.Tests
{
    public class DBCMessageTests
    {
        /// <summary>
        /// Signals are unsigned with factor 1 and offset 0, so physical and raw values match.
        /// </summary>
        private static DBCSignals Signal(string name, byte signalType, int modeID, byte bitStart, byte bitCount,
            Constants.SignalType type, int dlc, double physicalValue)
        {
            return new DBCSignals(name, signalType, modeID, bitStart, bitCount, type, 0, 1, 0, dlc, physicalValue);
        }

        [Fact]
        public void MessageEncodesAndDecodesAllSignals()
        {
            DBCSignals a = Signal("A", Constants.stStandard, 0, 0, 8, Constants.SignalType.Motorola_Backward, 2, 0x12);
            DBCSignals b = Signal("B", Constants.stStandard, 0, 8, 4, Constants.SignalType.Motorola_Backward, 2, 0xA);
            DBCMessage message = DBCMessage.GetDBCMessage(0x100, "M", 2, new[] { a, b });

            // Motorola_Backward counts from the low end: 0x12 fills bits 0-7, 0xA bits 8-11;
            // decoding 0x534 gives A 0x34 and B the nibble 5.
            Assert.Equal(0xA12UL, message.Encode());
            message.Decode(0x534);
            Assert.Equal(0x34, a.PhysicalValue);
            Assert.Equal(5, b.PhysicalValue);

            DBCSignals twin = Signal("A", Constants.stStandard, 0, 12, 4, Constants.SignalType.Motorola_Backward, 2, 0);
            // A second signal named A throws although its bits 12-15 don't overlap the first.
            Assert.Throws<ArgumentException>(() => DBCMessage.GetDBCMessage(0x100, "M", 2, new[] { a, twin }));
        }

        [Fact]
        public void ModeSignalSelectsModeDependentSignals()
        {
            DBCSignals mode = Signal("Mode", Constants.stMode, 0, 0, 4, Constants.SignalType.Motorola_Backward, 2, 0);
            DBCSignals one = Signal("One", Constants.stModeDependent, 1, 4, 4, Constants.SignalType.Motorola_Backward, 2, 7);
            DBCSignals two = Signal("Two", Constants.stModeDependent, 2, 8, 4, Constants.SignalType.Motorola_Backward, 2, 9);
            DBCMessage message = DBCMessage.GetDBCMessage(0x200, "Modes", 2, new[] { mode, one, two });

            mode.PhysicalValue = 1;
            // Mode 1 adds One's 7 at bits 4-7 and leaves out Two; mode 2 puts Two's 9 at bits 8-11
            // instead; with mode 0 the expected 0x970 holds both.
            Assert.Equal(0x71UL, message.Encode());
            mode.PhysicalValue = 2;
            Assert.Equal(0x902UL, message.Encode());
            mode.PhysicalValue = 0;
            Assert.Equal(0x970UL, message.Encode());
        }

        [Fact]
        public void EightByteMessageKeepsBitZeroOfEarlierSignals()
        {
            foreach ((Constants.SignalType type, ulong raw) in new[] {
                (Constants.SignalType.Intel_Standard, 0x1334000000000000UL),
                (Constants.SignalType.Motorola_Backward, 0x3413UL) })
            {
                // A's 0x13 has bit 0 set, so the asserts fail if encoding B loses it; Intel puts A
                // in the top byte, Motorola_Backward in the bottom.
                DBCSignals a = Signal("A", Constants.stStandard, 0, 0, 8, type, 8, 0x13);
                DBCSignals b = Signal("B", Constants.stStandard, 0, 8, 8, type, 8, 0x34);
                DBCMessage message = DBCMessage.GetDBCMessage(0x300, "Full", 8, new[] { a, b });

                Assert.Equal(raw, message.Encode());
                message.Decode(raw);
                Assert.Equal(0x13, a.PhysicalValue);
            }
        }

        [Fact]
        public void UpdateAppliesARedefinedSignal()
        {
            DBCSignals a = Signal("A", Constants.stStandard, 0, 0, 8, Constants.SignalType.Motorola_Backward, 2, 0);
            DBCMessage message = DBCMessage.GetDBCMessage(0x400, "M", 2, new[] { a });

            a.Factor = 2;
            a.BitStart = 4;
            // Update runs between redefining the signal and encoding: 10 over factor 2 is raw 5,
            // at bit 4 that is 0x50, and decoding 0x50 gives 10 again.
            message.Update();
            a.PhysicalValue = 10;
            Assert.Equal(0x50UL, message.Encode());
            message.Decode(0x50);
            Assert.Equal(10, a.PhysicalValue);
        }
    }
}
