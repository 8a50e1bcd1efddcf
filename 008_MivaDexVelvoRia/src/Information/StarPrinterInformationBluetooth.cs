namespace MivaDex.VelvoRia.Information
{
	/// <summary>
	/// Holds what is known about a paired Bluetooth printer. Callers can only read it.
	/// </summary>
	public class StarPrinterInformationBluetooth
	{
		/// <summary>
		/// Gets the address of the printer.
		/// </summary>
		public string Address { get; internal set; }
		
		/// <summary>
		/// Gets the name of the device.
		/// </summary>
		public string DeviceName { get; internal set; }
        
		/// <summary>
		/// The default constructor, initializes the members of recordes according to the specifications.
		/// </summary>
		public StarPrinterInformationBluetooth()
		{
			// Both stay null until the SDK fills them in.
			Address = null;
			DeviceName = null;
		}
	}
}
