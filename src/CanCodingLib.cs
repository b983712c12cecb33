/*
 * Exposes a name-keyed table of DBCMessage objects to COM clients through ICanCoding. A client
 * registers a message with CreateMessage, then the Decode and Encode calls look up the message by
 * name, and for signal calls also the signal, and forward to it. Decoded values are left in each
 * signal's PhysicalValue.
 */
using System;
using System.Runtime.InteropServices;

namespace torneTec.CanCodingLib

{
    [ComVisible(true)]
    public class CanCodingLib : ICanCoding
    {
        #region private members

        private System.Collections.Generic.Dictionary<string, DBCMessage> messages;


        private string lastErrorText;

        #endregion private members

        #region c'tors

        public CanCodingLib()
        {
            messages = new System.Collections.Generic.Dictionary<string, DBCMessage>();
            lastErrorText = "";
        }

        #endregion c'tors

        #region methods

        #region public members

        public void CreateMessage(string messageName, object[] signals)
        {
            // Cleared only here, so getLastError reports the outcome of the latest CreateMessage
            // call and not of the other methods.
            lastErrorText = "";

            try
            {
                // The message keeps the caller's DBCSignals objects, so the caller sets and reads
                // their PhysicalValue.
                DBCMessage message = new DBCMessage(messageName, signals);

                // A name already in the table makes Add throw ArgumentException, and an element of
                // signals that is not a DBCSignals throws InvalidCastException inside the
                // DBCMessage constructor; both end in the catch below.
                messages.Add(messageName, message);
            }
            catch (Exception e)
            {
                // Kept for getLastError, since a COM client may only see the failed call.
                lastErrorText = e.Message;
                throw;
            }
        }

        public void DecodeMessage(string messageName, ulong rawData)
        {
            messages[messageName].Decode(rawData);
        }

        public ulong EncodeMessage(string messageName)
        {
            return  messages[messageName].Encode();
        }

        public void DecodeSignal(string messageName, string signalName, ulong rawData)
        {
            messages[messageName].Signals[signalName].Decode(rawData);
        }

        public ulong EncodeSignal(string messageName, string signalName)
        {
            return messages[messageName].Signals[signalName].Encode();
        }

        public void RemoveMessage(string messageName)
        {
            // An unknown name is ignored, since Dictionary.Remove just returns false.
            messages.Remove(messageName);
        }

        public string getLastError()
        {
            return lastErrorText;
        }

        #endregion public members

        #endregion methods
    }
}
