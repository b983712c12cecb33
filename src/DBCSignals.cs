/*
 * Describes one signal inside a CAN frame's raw data and converts between its physical value and
 * its bits. Update turns the layout (Type, BitStart, BitCount, Dlc, Sign, Factor) into cached
 * masks and shift positions, and both constructors call it last. Decode extracts the bits with the
 * shift for the layout in Type, applies the sign, then Factor and Offset, and stores the result in
 * PhysicalValue. Encode runs this in reverse and merges the bits into a given raw value, which
 * lets a message fold several signals into one ulong.
 */
using System;

namespace torneTec.CanCodingLib
{
    public class DBCSignals
    {
        #region private members

        /// <summary>
        /// Divisor used by Encode; it equals Factor, except that Update substitutes 1 for a zero
        /// Factor so Encode never divides by zero.
        /// </summary>
        private double encodeFactor;

        /// <summary>
        /// Holds 2^BitCount for signed signals, else 0; Decode subtracts it and Encode adds it to
        /// convert two's complement, e.g. 256 for 8 bits.
        /// </summary>
        private ulong unSignMaxValue;

        /// <summary>
        /// Holds 2^(BitCount-1) for signed signals, else 0; raw values at or above it are negative,
        /// e.g. 128 for 8 bits, and 0 switches the sign handling off.
        /// </summary>
        private ulong signMaxValue;

        /// <summary>
        /// Has ones in every bit of the Dlc bytes except the signal's, so ANDing clears only the
        /// signal's bits before the new ones are ORed in; the other NegMask fields work the same
        /// way for their layouts.
        /// </summary>
        private ulong iSEncodingNegMask; //Intel-Standard

        private ulong mBEncodingNegMask; //Motorola-Backward

        /// <summary>
        /// This and mFLSBlsbPos are the raw-value positions of the signal's least significant bit,
        /// computed by Update and used for shifting instead of BitStart.
        /// </summary>
        private int mFMSBlsbPos;         //Motorola-Forward MSB

        private int mFLSBlsbPos;         //Motorola-Forward LSB

        private ulong mFMSBEncodingNegMask; //Motorola-Forward MSB

        private ulong mFLSBEncodingNegMask; //Motorola-Forward LSB

        /// <summary>
        /// DBCMessage.Encode compares this with the mode signal's value to decide whether a
        /// mode-dependent signal is packed.
        /// </summary>
        private int modeID;

        /// <summary>
        /// Role within the message, compared against Constants.stStandard, stMode and
        /// stModeDependent; separate from Type, which sets the bit layout.
        /// </summary>
        private int signalType;

        /// <summary>
        /// Holds BitCount ones, e.g. 0x0F for 4 bits; set by Update.
        /// </summary>
        private ulong decodingMask;

        private int bitStart;

        private byte bitCount;

        private double physicalValue;

        private string signalName;

        private int sign;

        private double offset;

        private double factor;

        private Constants.SignalType type;

        private int dlc;

        #endregion private members

        #region public properties

        public int ModeID
        {
            get { return modeID; }
            set { modeID = value; }
        }

        public int SignalType
        {
            get { return signalType; }
            set { signalType = value; }
        }

        public ulong DecodingMask
        {
            get { return decodingMask; }
            set { decodingMask = value; }
        }

        /// <summary>
        /// Setters only store the value; after changing BitStart, BitCount, Type, Sign, Factor or
        /// Dlc, call Update, or the cached masks and positions still describe the old layout.
        /// </summary>
        public int BitStart
        {
            get { return bitStart; }
            set { bitStart = value; }
        }

        public byte BitCount
        {
            get { return bitCount; }
            set { bitCount = value; }
        }

        public double PhysicalValue
        {
            get { return physicalValue; }
            set { physicalValue = value; }
        }

        public string SignalName
        {
            get { return signalName; }
            set { signalName = value; }
        }

        public int Sign
        {
            get { return sign; }
            set { sign = value; }
        }

        public double Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        public double Factor
        {
            get { return factor; }
            set { factor = value; }
        }

        public Constants.SignalType Type
        {
            get { return type; }
            set { type = value; }
        }

        public int Dlc
        {
            get { return dlc; }
            set { dlc = value; }
        }

        #endregion
        
        #region c'tors
        /// <summary>
        /// standard c'tor initialize signal without physical value.
        /// </summary>
        /// <param name="signalName"> name of the dbcsignal</param>
        /// <param name="signalType"> type (standard signal, mode, mode dependent) <see cref="T:torneTec.CanCodingLib.Constants.SignalType"/></param>
        /// <param name="modeID">sending mode ID</param>
        /// <param name="bitStart">start bit pos in raw data</param>
        /// <param name="bitCount">bit count in raw data</param>
        /// <param name="type">give the signal type <see cref="T:torneTec.CanCodingLib.Constants.SignalType"/>.</param>
        /// <param name="sign">set this to true if the signal needs to be encoded sign</param>
        public DBCSignals(string signalName,
            byte signalType,
            int modeID,
            byte bitStart,
            byte bitCount,
            Constants.SignalType type,
            int sign,
            double factor,
            double offset,
            int dlc)
        {
            this.SignalName = signalName;
            this.SignalType = signalType;
            this.ModeID = modeID;
            this.BitCount = bitCount;
            this.BitStart = bitStart;
            this.Type     = type;
            this.Sign     = sign;
            this.Factor   = factor;
            this.encodeFactor  = factor;
            this.Offset   = offset;
            this.Dlc = dlc;
            // Must stay last, because Update reads all the layout fields assigned above.
            this.Update();

        }


        /// <summary>
        /// extended c'tor priovides all parameters at initialization of the instance
        /// </summary>
        /// <param name="signalName"> name of the dbcsignal</param>
        /// <param name="signalType"> type (standard signal, mode, mode dependent) <see cref="T:torneTec.CanCodingLib.Constants.SignalType"/></param>
        /// <param name="modeID">sending mode ID</param>
        /// <param name="bitStart">start bit pos in raw data</param>
        /// <param name="bitCount">bit count in raw data</param>
        /// <param name="type">give the signal type <see cref="T:torneTec.CanCodingLib.Constants.SignalType"/>.</param>
        /// <param name="sign">set this to true if the dbcsignal needs to be encoded sign</param>
        /// <param name="factor">factor</param>
        /// <param name="offset">offset</param>
        /// <param name="physicalValue">physical value</param>
        public DBCSignals(string signalName,
            byte signalType,
            int modeID,
            byte bitStart,
            byte bitCount,
            Constants.SignalType type,
            int sign,
            double factor,
            double offset,
            int dlc,
            double physicalValue)
        {
            this.SignalName = signalName;
            this.SignalType = signalType;
            this.ModeID = modeID;
            this.BitCount = bitCount;
            this.BitStart = bitStart;
            this.Type     = type;
            this.Sign     = sign;
            this.Factor   = factor;
            this.encodeFactor  = factor;
            this.Offset   = offset;
            this.Dlc      = dlc;
            // Update does not touch PhysicalValue, so the initial value survives it.
            this.PhysicalValue = physicalValue;
            this.Update();
        }

        #endregion
        #region methods
        #region public members
        /// <summary>
        /// Reverses the order of the low dlc bytes and drops any bytes above them, e.g.
        /// RotateData(0x1122, 2): ret becomes 0x22, then 0x2200 | 0x11 = 0x2211. Applying it twice
        /// restores the low dlc bytes.
        /// </summary>
        public ulong RotateData(ulong rawData, int dlc)
        {
            ulong ret = 0;

            for (int i = 0; i < dlc;i++ )
            {
                ret <<= 8;
                ret |= rawData & 0xFF;
                rawData >>= 8;
            }

            return ret;
        }

        private double DecodingIntelStandard (ulong rawData)
        {
            // After the swap, BitStart 0 is the low bit of the raw value's byte Dlc-1; e.g. Dlc 2,
            // raw 0x1122 rotates to 0x2211, and BitStart 8 then reads 0x22.
            ulong r = RotateData(rawData, this.Dlc);

            ulong tmp = r >> BitStart;
            PhysicalValue = tmp & DecodingMask;

            return PhysicalValue;

        }
        private ulong EncodingIntelStandard(ulong rawData, ulong value)
        {
            ulong r = RotateData(rawData, this.Dlc);

            r &= iSEncodingNegMask;

            ulong tmpData = value << BitStart;

            tmpData = r | tmpData;
            // Shifting and masking happen in the swapped order used by decoding, and this swap
            // returns the result to the caller's byte order.
            tmpData = RotateData(tmpData, this.Dlc);
            return tmpData;
        }

        private double DecodingMotorolaBackward(ulong rawData)
        {
            // No byte swap here: BitStart counts from bit 0 of rawData as given.
            ulong tmp = rawData >> BitStart;
            
            PhysicalValue = tmp & DecodingMask;
            
            return PhysicalValue;

        }
        private ulong EncodingMotorolaBackward(ulong rawData, ulong value)
        {
            ulong tmpValue = value << BitStart;
            ulong tmpData = rawData & mBEncodingNegMask;

            tmpData |= tmpValue;

            return tmpData;
        }

        private double DecodingMotorolaForwardMSB(ulong rawData)
        {
            ulong tmp = rawData >> mFMSBlsbPos;

            PhysicalValue = tmp & DecodingMask;

            return PhysicalValue;
        }
        private ulong EncodingMotorolaForwardMSB(ulong rawData, ulong value)
        {
            ulong tmpValue = value << mFMSBlsbPos;
            ulong tmpData = rawData & mFMSBEncodingNegMask;

            tmpData |= tmpValue;

            return tmpData;
        }

        private double DecodingMotorolaForwardLSB(ulong rawData)
        {
            ulong tmp = rawData >> mFLSBlsbPos;

            PhysicalValue       = tmp & DecodingMask;

            return PhysicalValue;
        }
        private ulong EncodingMotorolaForwardLSB(ulong rawData, ulong value)
        {
            ulong tmpValue = value << mFLSBlsbPos; 
            ulong tmpData = rawData & mFLSBEncodingNegMask;

            tmpData = tmpValue | tmpData;

            return tmpData;
        }


        public double Decode(ulong rawData)
        {

            PhysicalValue = 0;

            switch (Type)
            {
                case Constants.SignalType.Intel_Standard:
                    {
                        PhysicalValue = DecodingIntelStandard(rawData);
                        break;
                    }
                case Constants.SignalType.Motorola_Backward:
                    {
                        PhysicalValue = DecodingMotorolaBackward(rawData);
                        break;
                    }
                case Constants.SignalType.Motorolla_Forward_MSB:
                    {
                        PhysicalValue = DecodingMotorolaForwardMSB(rawData);
                        break;
                    }
                case Constants.SignalType.Motrolla_Forward_LSB:
                    {
                        PhysicalValue = DecodingMotorolaForwardLSB(rawData);
                        break;
                    }
                default:
                    {
                        new Exception("Signal Type not supported. Type: " + this.Type.ToString());
                        break;
                    }
            }

            // In the two's-complement branch the raw value is at or above 2^(BitCount-1), e.g. 8
            // bits: raw 200 gives 200 - 256 = -56 before scaling.
            if (signMaxValue > 0 && PhysicalValue >= signMaxValue)
            {

                // e.g. Factor 0.5, Offset 10, raw 200 in 8 signed bits: (200 - 256) * 0.5 + 10 =
                // -18.
                PhysicalValue = ((PhysicalValue - unSignMaxValue) * Factor) + Offset;

            }
            else
            {


                // Covers unsigned signals and signed ones below 2^(BitCount-1) with plain scaling,
                // e.g. raw 50, Factor 0.5, Offset 10 gives 35.
                PhysicalValue = (PhysicalValue * Factor) + Offset;
            }
            
            return PhysicalValue;
        }

        public void Update()
        {
            encodeFactor = Factor;
            if (Factor == 0)
            {
                encodeFactor = 1;
            }
          
            signMaxValue   = 0;
            unSignMaxValue = 0;

            // Only Sign == 1 (Constants.dtSign) enables two's complement; any other value leaves
            // both limits at 0 and the signal unsigned.
            if (Sign == 1)
            {
                unSignMaxValue = (ulong)Math.Pow(2, BitCount);
                signMaxValue = (ulong)Math.Pow(2, BitCount - 1);
            }

            DecodingMask = (ulong) Math.Pow(2, BitCount) - 1;

            // The Dlc bytes give the frame width that the positions and masks below are measured
            // in, e.g. Dlc 8 is 64 bits.
            int dataLengthInBits = Dlc * 8;
            switch (Type)
            {
                case Constants.SignalType.Intel_Standard:
                    {
                        ulong m = DataLengthMask(dataLengthInBits);

                        // e.g. Dlc 2, BitStart 4, BitCount 4: (0x0F << 4) ^ 0xFFFF = 0xFF0F,
                        // clearing bits 4 to 7 of the swapped data.
                        iSEncodingNegMask = (DecodingMask << BitStart) ^ m;
                        
                        break;
                    }
                case Constants.SignalType.Motorola_Backward:
                    {
                        ulong m = DataLengthMask(dataLengthInBits);

                        mBEncodingNegMask = (DecodingMask << BitStart) ^ m;
                        break;
                    }
                case Constants.SignalType.Motorolla_Forward_MSB:
                    {
                        ulong m = DataLengthMask(dataLengthInBits);

                        // BitStart counts from the most significant bit of the Dlc bytes down to
                        // the signal's first bit, so the low bit sits BitCount - 1 bits further
                        // down; e.g. Dlc 8, BitStart 0, BitCount 8: 64 - 1 - 7 = 56, the top byte.
                        mFMSBlsbPos                = dataLengthInBits - 1 - (this.BitStart + BitCount - 1);
                        mFMSBEncodingNegMask       = (DecodingMask << mFMSBlsbPos) ^ m;
                        break;
                    }
                case Constants.SignalType.Motrolla_Forward_LSB:
                    {
                        ulong m = DataLengthMask(dataLengthInBits);

                        // BitStart/8 picks the byte counting from the top of the Dlc bytes, and
                        // BitStart%8 picks the bit within it counting from its low end; e.g. Dlc
                        // 8, BitStart 10: 63 - (7 - 2) - 8 = 50, bit 2 of the second byte from the
                        // top (bits 55 to 48). BitCount does not enter the position.
                        mFLSBlsbPos                = dataLengthInBits - 1 - (7 - this.BitStart % 8) - (this.BitStart / 8) * 8;

                        mFLSBEncodingNegMask       = (DecodingMask << mFLSBlsbPos) ^ m;
                        
                        break;
                    }
                default:
                    {
                        new Exception("DBCcodinglibException: Signal Type not supported. Type: " + this.Type.ToString());
                        break;
                    }
            }

        }

        /// <summary>
        /// Computes 2^n - 1 for the data length, e.g. 16 bits gives 0xFFFF; 64 bits gives all ones,
        /// since 2^64 does not fit in a ulong.
        /// </summary>
        private static ulong DataLengthMask(int dataLengthInBits)
        {
            return dataLengthInBits >= 64 ? ulong.MaxValue : (ulong) Math.Pow(2, dataLengthInBits) - 1;
        }

        /// <summary>
        /// Takes the bits already in rawData and returns them with only this signal's bits
        /// replaced, so calls can be chained across a message's signals.
        /// </summary>
        public ulong Encode(ulong rawData)
        {
            // Inverts Decode's scaling, e.g. PhysicalValue 35, Offset 10, Factor 0.5: (35 - 10) /
            // 0.5 = 50.
            double tmp = (PhysicalValue - Offset) / encodeFactor;
            // Negative raw values are moved into two's-complement range by adding 2^BitCount, e.g.
            // 8 bits: -56 becomes 200; unsigned signals add 0.
            if (tmp < 0)
            {
                tmp += unSignMaxValue;
            }
            // Math.Round rounds half to even by default, so 2.5 gives 2 and 3.5 gives 4.
            ulong value = (ulong) Math.Round(tmp);

            //encodeing depending on the signalttpye.

            switch (Type)
            {
                case Constants.SignalType.Intel_Standard:
                    {
                        rawData = EncodingIntelStandard(rawData, value);
                        break;
                    }
                case Constants.SignalType.Motorola_Backward:
                    {
                        rawData = EncodingMotorolaBackward(rawData, value);
                        break;
                    }
                case Constants.SignalType.Motorolla_Forward_MSB:
                    {
                        rawData = EncodingMotorolaForwardMSB(rawData, value);
                        break;
                    }
                case Constants.SignalType.Motrolla_Forward_LSB:
                    {
                        rawData = EncodingMotorolaForwardLSB(rawData, value);
                        break;
                    }
                default:
                    {
                        new Exception("Signal Type not supported. Type: " + this.Type.ToString());
                        break;
                    }
            }

            return rawData;
        }

        public ulong Encode()
        {
            // Packs the signal into a raw value whose other bits are 0.
            return Encode(0);
        }
        #endregion

        #endregion

    }
}
