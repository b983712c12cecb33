/*
 * Holds the numeric codes shared by the signal classes. The st values are what
 * DBCSignals.SignalType is compared against to find mode and mode-dependent signals, and the
 * SignalType enum selects the bit layout DBCSignals switches on.
 */
namespace torneTec.CanCodingLib
{
    public static class Constants
    {
        #region ISO TP Constants

        public const byte   itStandard = 0x00;
        public const byte   itExtended = 0x01;
        #endregion ISO TP Constants

        #region DBC Constants

        public const byte stStandard = 0x0;
        public const byte stMode = 0x1;
        public const byte stModeDependent = 0x2;


        public const byte tIntelStandard = 0x0;
        public const byte tMotorolaForwardMSB = 0x1;
        public const byte tMotorolaForwardLSB = 0x2;
        public const byte tMotorolaBackward = 0x3;

        public const int dtSign = 1;
   
        #endregion DBC Constants
        /// <summary>
        /// Carries the same numbers 0 to 3 as the t constants above.
        /// </summary>
        public enum SignalType
        {
            Intel_Standard = 0x00 ,
            Motorolla_Forward_MSB = 0x01,
            Motrolla_Forward_LSB = 0x02,
            Motorola_Backward = 0x03
        }

    }

}
