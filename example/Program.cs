/*
 * Builds three signals, registers them as one message with the CanCodingLib facade, then encodes
 * and decodes the message and a single signal, shows a failed create, and removes the message.
 */
using System;
using torneTec.CanCodingLib;

// Does a calling program's part, as a COM client would: it keeps its own signal objects and
// hands them to the facade once.
DBCSignals speed = new DBCSignals("Speed", Constants.stStandard, 0, 0, 16,
    Constants.SignalType.Intel_Standard, 0, 0.5, 0, 8);
DBCSignals gear = new DBCSignals("Gear", Constants.stStandard, 0, 16, 4,
    Constants.SignalType.Intel_Standard, 0, 1, 0, 8);
DBCSignals temperature = new DBCSignals("Temperature", Constants.stStandard, 0, 24, 8,
    Constants.SignalType.Intel_Standard, Constants.dtSign, 1, 0, 8);

ICanCoding coding = new CanCodingLib();
coding.CreateMessage("Drive", new object[] { speed, gear, temperature });

// The facade reads these same objects, so these values are what EncodeMessage encodes; Speed's
// factor 0.5 makes 88.5 the raw value 177.
speed.PhysicalValue = 88.5;
gear.PhysicalValue = 4;
temperature.PhysicalValue = -12;
Console.WriteLine("EncodeMessage(Drive)         = 0x{0:X16}", coding.EncodeMessage("Drive"));

// Decoding writes its results into speed, gear and temperature, so the next line reads them from
// there.
coding.DecodeMessage("Drive", 0x2C01031900000000);
Console.WriteLine("DecodeMessage(0x2C01031900000000): Speed = {0}, Gear = {1}, Temperature = {2}",
    speed.PhysicalValue, gear.PhysicalValue, temperature.PhysicalValue);

gear.PhysicalValue = 6;
Console.WriteLine("EncodeSignal(Drive, Gear)    = 0x{0:X16}", coding.EncodeSignal("Drive", "Gear"));
coding.DecodeSignal("Drive", "Gear", 0x0000020000000000);
Console.WriteLine("DecodeSignal(0x0000020000000000): Gear = {0}", gear.PhysicalValue);

try
{
    // Drive is still registered, so this create throws and leaves text for getLastError.
    coding.CreateMessage("Drive", new object[] { });
}
catch (Exception e)
{
    Console.WriteLine("CreateMessage(Drive) again threw {0}; getLastError: \"{1}\"",
        e.GetType().Name, coding.getLastError());
}

coding.RemoveMessage("Drive");
Console.WriteLine("RemoveMessage(Drive) done");
