namespace Aura.Core.Models
{
	/// <summary>
	/// One-byte codes. 0x00 is a reserved placeholder and 0xFE means unknown, with nothing between
	/// 0x0E and 0xFE.
	/// </summary>
	public enum DiagnosticError 
	{
		fakeerror	             = 0x00, //Don't remove! Fake error for wrong statuses.
		gasleakage               = 0x01, //Gaslekage
		eeprom                   = 0x02, //Eeprom are empty
		mapconnection            = 0x03, //No Connection with MapSensor
		pultconnection           = 0x04, //No Connection with Pult
		lowreducerpressure       = 0x05, //Low Incoming gaspressure
		lowreducertemp           = 0x06, //Low Reducer Temperatur
		rpmover				     = 0x07, //High engine rotary count
		badconditions2gas        = 0x08, //Bad conditions to switch to gas
		gasoffpermanently        = 0x09, //No Gasvalve signals
		lowvoltage			     = 0x0A, //battery low voltage
		highreducerpressure      = 0x0B, //High output gaspressure
		servicetimesoon    	     = 0x0C, //It's time for the service!
		lowgastemperature        = 0x0D, //Low Gastemperature
		servicetime        	     = 0x0E,
		UnknownError             = 0xFE,
	};
}
