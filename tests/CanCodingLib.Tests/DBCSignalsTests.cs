/*
 * Tests coding of a single DBCSignals: bit placement in the Intel and Motorola forward layouts,
 * chaining Encode calls into one word, and signed values stored as two's complement, with Factor
 * and Offset applied to the signed value.
 */
using Xunit;

namespace torneTec.CanCodingLib.Tests
{
    public class DBCSignalsTests
    {
        private static DBCSignals Signal(Constants.SignalType type, byte bitStart, byte bitCount, int dlc,
            double physicalValue, int sign = 0, double factor = 1, double offset = 0)
        {
            return new DBCSignals("S", Constants.stStandard, 0, bitStart, bitCount, type, sign, factor, offset, dlc,
                physicalValue);
        }

        [Fact]
        public void SignalCodingInEachLayout()
        {
            // Intel counts bits in RotateData's byte order; Factor and Offset scale the raw 0x13.
            DBCSignals intelA = Signal(Constants.SignalType.Intel_Standard, 0, 8, 2, 0x13 * 0.5 + 10, 0, 0.5, 10);
            DBCSignals intelB = Signal(Constants.SignalType.Intel_Standard, 8, 8, 2, 0x34);
            // Encode with a word adds this signal's bits to it, so B is placed over A's result;
            // A's raw is (19.5 - 10) / 0.5 = 0x13.
            ulong intel = intelB.Encode(intelA.Encode());
            Assert.Equal(0x1334UL, intel);
            Assert.Equal(0x13 * 0.5 + 10, intelA.Decode(intel));
            Assert.Equal(0x34, intelB.Decode(intel));

            // Motorolla_Forward_MSB counts from the top: 0xAB fills the highest byte and 5 the
            // next four bits.
            DBCSignals msbA = Signal(Constants.SignalType.Motorolla_Forward_MSB, 0, 8, 8, 0xAB);
            DBCSignals msbB = Signal(Constants.SignalType.Motorolla_Forward_MSB, 8, 4, 8, 5);
            ulong msb = msbB.Encode(msbA.Encode());
            Assert.Equal(0xAB50000000000000UL, msb);
            Assert.Equal(0xAB, msbA.Decode(msb));
            Assert.Equal(5, msbB.Decode(msb));

            DBCSignals lsb = Signal(Constants.SignalType.Motrolla_Forward_LSB, 10, 8, 8, 0xCD);
            // Encode and Decode use different words, so each direction is checked on its own.
            Assert.Equal(0x0334000000000000UL, lsb.Encode());
            Assert.Equal(0x52, lsb.Decode(0x0148000000000000));
        }

        [Fact]
        public void SignedSignalsUseTwosComplement()
        {
            DBCSignals signal = Signal(Constants.SignalType.Motorola_Backward, 0, 8, 1, 0, Constants.dtSign);
            // Raws from 0x80 up are negative: -56 is 256 - 56 = 0xC8, -128 is 0x80.
            foreach ((double physical, ulong raw) in new[] { (-56.0, 0xC8UL), (-128.0, 0x80UL), (100.0, 0x64UL) })
            {
                signal.PhysicalValue = physical;
                Assert.Equal(raw, signal.Encode());
                Assert.Equal(physical, signal.Decode(raw));
            }
        }

        [Fact]
        public void SignedSignalsScaleTheTwosComplementValue()
        {
            // Raw is (physical - offset) / factor as a signed byte: 5 with offset 10 is -5, stored
            // 0xFB, as is 5 with factor -1.
            foreach ((double factor, double offset, double physical, ulong raw) in new[] {
                (2.0, 0.0, 200.0, 0x64UL), (2.0, 0.0, -256.0, 0x80UL),
                (1.0, -10.0, -5.0, 0x05UL), (1.0, 10.0, 5.0, 0xFBUL), (1.0, 10.0, -118.0, 0x80UL),
                (-1.0, 0.0, 5.0, 0xFBUL) })
            {
                DBCSignals signal = Signal(Constants.SignalType.Motorola_Backward, 0, 8, 1, physical, Constants.dtSign,
                    factor, offset);
                Assert.Equal(raw, signal.Encode());
                Assert.Equal(physical, signal.Decode(raw));
            }
        }
    }
}
