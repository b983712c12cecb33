using System;
using Xunit;

namespace torneTec.CanCodingLib.Tests
{
    public class DBCMessageTests
    {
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

            Assert.Equal(0xA12UL, message.Encode());
            message.Decode(0x534);
            Assert.Equal(0x34, a.PhysicalValue);
            Assert.Equal(5, b.PhysicalValue);

            DBCSignals twin = Signal("A", Constants.stStandard, 0, 12, 4, Constants.SignalType.Motorola_Backward, 2, 0);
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
            Assert.Equal(0x71UL, message.Encode());
            mode.PhysicalValue = 2;
            Assert.Equal(0x902UL, message.Encode());
            mode.PhysicalValue = 0;
            Assert.Equal(0x970UL, message.Encode());
        }
    }
}
