/*
 * Groups a message's DBCSignals by name and packs or unpacks them as one 64-bit raw value. Decode
 * hands the same raw value to every signal. Encode starts from defaultRawData and folds in each
 * signal's bits in turn, with a mode signal choosing which mode-dependent signals take part.
 */
using System;
using System.Collections.Generic;

namespace  torneTec.CanCodingLib
{
    public class DBCMessage
    {
        #region private members
        private int messageID;
        private double modeID;
        private int byteCount;
        private string messageName;
        /// <summary>
        /// Starting value for Encode; both constructors leave it at zero, so bits that no signal
        /// covers encode as 0.
        /// </summary>
        private ulong defaultRawData;
        private Dictionary<string, DBCSignals> signals;
        #endregion

        #region public properties

        public string MessageName
        {
            get { return messageName; }
            set { messageName = value; }
        }

        public Dictionary<string, DBCSignals> Signals
        {
            get { return signals; }
            set { signals = value; }
        }

        #endregion

        public DBCMessage()
        {
            this.messageID = 0;
            this.messageName = "";
            this.defaultRawData = 0;
            this.signals = new Dictionary<string, DBCSignals>();
        }
        
        public static DBCMessage GetDBCMessage(int messageID, string messageName, int byteCount, DBCSignals[] signals)
        {
            DBCMessage message = new DBCMessage();

            message.byteCount = byteCount;
            message.messageID = messageID;
            message.messageName = messageName;

            foreach (DBCSignals signal in signals)
            {
                message.signals.Add(signal.SignalName, signal);
            }

            return message;
        }


        public DBCMessage(string messageName, object[] iSignals)
        {
            this.messageName = messageName;
            this.signals = new Dictionary<string, DBCSignals>();

            foreach (DBCSignals signal in iSignals)
            {
                // As in GetDBCMessage, a second signal with the same SignalName throws.
                this.signals.Add(signal.SignalName, signal);
            }
        }

        #region methods


        /// <summary>
        /// Signals decode independently of the mode, so mode-dependent signals get a PhysicalValue
        /// even while another mode is active.
        /// </summary>
        public void Decode(ulong rawData)
        {
            foreach (DBCSignals dbcsignal in signals.Values)
            {
                dbcsignal.Decode(rawData);
            }
        }

        /// <summary>
        /// Returns the first stMode signal in dictionary enumeration order, or null; with several
        /// mode signals, only that one sets the mode.
        /// </summary>
        private DBCSignals GetModeManagerSignal()
        {
            foreach (DBCSignals dbcsignal in Signals.Values)
            {
                if (dbcsignal.SignalType.Equals(Constants.stMode))
                {
                    return dbcsignal;
                }
            }

            return null;
        }

        /// <summary>
        /// Needed after changing layout properties on the signals, since each signal caches its
        /// masks and positions in Update.
        /// </summary>
        public void Update()
        {
            foreach (DBCSignals dbcsignal in signals.Values)
            {
                dbcsignal.Update();
            }
        }

        public ulong Encode()
        {
            ulong rawData = defaultRawData;
            modeID = 0;

            DBCSignals modeMSignal = GetModeManagerSignal();

            if (modeMSignal != null)
            {
                modeID = modeMSignal.PhysicalValue;
            }
            foreach (DBCSignals dbcsignal in signals.Values)
            {
                // A mode of 0, from no mode signal or from one whose value is 0, turns the filter
                // off so every signal is packed. The mode is the double PhysicalValue, so 2.0
                // matches ModeID 2, while 2.5 matches none.
                if (modeID != 0)
                {
                    // Mode-dependent signals are skipped unless their ModeID equals the current mode.
                    if (dbcsignal.SignalType.Equals(Constants.stModeDependent) && dbcsignal.ModeID != modeID)
                        continue;
                }
                rawData = dbcsignal.Encode(rawData);
            }
            return rawData;
        }

        #endregion // methods
    }
}
