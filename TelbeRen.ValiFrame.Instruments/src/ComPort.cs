/*
 * Locates the serial port name of a USB virtual COM device. Each Find overload walks
 * SerialPort.GetPortNames in order and asks GetComPortInfo for the Plug and Play entity whose WMI
 * caption names that port. It returns the first port whose caption or USB IDs (or both) fit. The
 * ID-only overload falls back to a registry scan. Every call queries WMI once per listed port.
 */
using System;
using System.Management;
using System.IO.Ports;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace TelbeRen.ValiFrame.Instruments
{
	public static class ComPort
	{

		/// <summary>
		/// The caption must match exactly, ignoring case, and both IDs must match as well; a miss
		/// and any search error both end in one exception that wraps the inner message.
		/// </summary>
		public static string Find(string deviceName, int usbVendorId, int usbProductId)
		{
			try
			{
				string[] portNames = SerialPort.GetPortNames();

				foreach (string name in portNames)
				{
					ComPortInfo comPortInfo;
					if (GetComPortInfo(name, out comPortInfo))
					{                   
						if ((comPortInfo.DisplayName.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase))
							&& (comPortInfo.VendorID == usbVendorId) && (comPortInfo.ProductID == usbProductId))
						{
							return name;
						}
					}
				}
				throw new Exception();
			}
			catch (Exception e)
			{
				throw new Exception("Could not detect virtual COM port (" + e.Message + ")", e);
			}
		}

		/// <summary>
		/// Prefix match only: "USB Serial" fits "USB Serial Port (COM4)", and the IDs are ignored.
		/// </summary>
		public static string Find(string deviceName)
		{
			string[] portNames = SerialPort.GetPortNames();

			foreach (string name in portNames)
			{
				ComPortInfo comPortInfo;
				if (GetComPortInfo(name, out comPortInfo))
				{
					if (comPortInfo.DisplayName.StartsWith(deviceName, StringComparison.InvariantCultureIgnoreCase))
					{
						return name;
					}
				}
			}
			throw new Exception("Could not detect virtual COM port for '" + deviceName + "'");
		}

		/// <summary>
		/// The registry is read only when no listed port matches; an empty result there means no
		/// device was found.
		/// </summary>
		public static string Find(int usbVendorId, int usbProductId)
		{
			string[] portNames = SerialPort.GetPortNames();
			string portName;

			foreach (string name in portNames)
			{
				ComPortInfo comPortInfo;
				if (GetComPortInfo(name, out comPortInfo))
				{
					if ((comPortInfo.VendorID == usbVendorId) && (comPortInfo.ProductID == usbProductId))
					{
						return name;
					}
				}
			}
			portName = GetPortNameFromRegistry(usbVendorId, usbProductId);
			if (portName != "")
			{
				return portName;
			}
			else
			{
				throw (new Exception(string.Format(
				  "Could not detect virtual COM port with USB-device having VendorID={0} and ProductID={1}",
				  usbVendorId, usbProductId)));
			}
		}

		private struct ComPortInfo
		{
			public string PortName;
			public string DisplayName;
			public int VendorID;
			public int ProductID;
		}

		/// <summary>
		/// Returns true for the first error-free PnP entity whose caption names the port in
		/// parentheses; any WMI or parse error returns false, so callers skip that port. VendorID
		/// and ProductID stay 0 when the path has no VID_ or PID_ part.
		/// </summary>
		private static bool GetComPortInfo(string comPortName, out ComPortInfo portInfo)
		{
			portInfo = new ComPortInfo();

			comPortName = comPortName.ToUpper();
			portInfo.PortName = "";
			portInfo.DisplayName = "";

			try
			{
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"\root\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0");
				foreach (ManagementObject obj in searcher.Get())
				{
					string caption;
					if (TryParseForCaption(obj, comPortName, out caption))
					{
						portInfo.PortName = comPortName;
						portInfo.DisplayName = caption;

						string pathname = obj.Path.RelativePath.ToString();

						int pos = pathname.IndexOf("VID_");
						if (pos >= 0)
						{
							// Parses the four hex digits after "VID_", so "VID_1A2B" gives 6699.
							portInfo.VendorID = Int32.Parse(pathname.Substring(pos + 4, 4), System.Globalization.NumberStyles.HexNumber);
						}

						pos = pathname.IndexOf("PID_");
						if (pos >= 0)
						{                        
							portInfo.ProductID = Int32.Parse(pathname.Substring(pos + 4, 4), System.Globalization.NumberStyles.HexNumber);
						}

						return true;
					}
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		private static bool TryParseForCaption(ManagementObject obj, string comPortName, out string caption)
		{
			caption = "";

			try
			{
				caption = obj["Caption"].ToString();
				// The brackets keep "COM1" from matching a caption holding "(COM10)".
				if (caption.ToUpper().Contains("(" + comPortName.ToUpper() + ")"))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
		}

		private static string GetPortNameFromRegistry(int VID, int PID)
		{
			string portName = "";
			try
			{
				RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\ENUM\FTDIBUS");
				// IDs become four uppercase hex digits: VID 4660 and PID 43981 give
				// "^VID_1234.PID_ABCD", with the dot matching any one character.
				string pattern = string.Format(@"^VID_{0}.PID_{1}", VID.ToString("x4").ToUpper(), PID.ToString("x4").ToUpper());
				Regex searchPattern = new Regex(pattern, RegexOptions.IgnoreCase);
				foreach (string keyName in regKey.GetSubKeyNames())
				{
					if (searchPattern.IsMatch(keyName))
					{
				        RegistryKey subKey = regKey.OpenSubKey(keyName);
                        string[] subKeyNames = subKey.GetSubKeyNames();
						foreach (string subkeyName in subKeyNames)
						{
							RegistryKey subsubkey = subKey.OpenSubKey(subkeyName + "\\Device Parameters");
							if (subsubkey != null)
							{
                                portName = subsubkey.GetValue("PortName").ToString();
								// Stops at the first device instance that has a Device Parameters
								// subkey.
								return portName;
							}
						}
					}
				}
				return portName;
			}
			catch (Exception e)
			{
				// Any failure while reading is rethrown with the registry context in the message.
				throw new Exception("Could not detect virtual COM port in SystemRegistry (" + e.Message + ")", e);
			}
		}
	}
}
