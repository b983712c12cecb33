/*
 * Declares the COM contract that CanCodingLib implements. The fixed Guid identifies the interface
 * to COM clients, and the dual interface type lets them call it both through IDispatch late
 * binding and through the vtable.
 */
using System;
using System.Runtime.InteropServices;


namespace torneTec.CanCodingLib
{
    [ComVisible(true)]
    [Guid("63C5D5AC-7E2A-4e21-8460-11A8A7A3F759")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICanCoding
    {
        #region public members

        void CreateMessage(string messageName, object[] signal);

        void DecodeMessage(string messageName, ulong rawData);

        ulong EncodeMessage(string messageName);

        void DecodeSignal(string messageName, string signalName, ulong rawData);

        ulong EncodeSignal(string messageName, string signalName);

        void RemoveMessage(string messageName);

        string getLastError();

        #endregion public members
    }
}
