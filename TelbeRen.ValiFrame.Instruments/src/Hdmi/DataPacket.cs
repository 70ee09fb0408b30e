/*
 * Holds one HDMI data packet as a raw byte array whose first three bytes are the header and the
 * rest the content. It keeps two bit-text copies of that array, one for the header and one for the
 * content, plus per-byte label tables, in step with the bytes. The byte setters write the array
 * and then convert through HdmiCoding to refresh the text, while the text setters convert the
 * other way. Setting the header or the whole packet also rebuilds the labels from PacketType,
 * which reads only the header text. Serialization stores just the Enabled flag and the raw bytes,
 * and the deserializing constructor rebuilds the rest through the bPacket setter.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
	/// <summary>
	/// A general HDMI data packet.
	/// </summary>
	/// <remarks>
	/// It contains a private byte array with the 3 header bytes followed by the packet content.
	/// </remarks>
	[Serializable()]	
	public class DataPacket : ISerializable
	{

		/// <summary>
		/// Converter between byte arrays and bit text. InitHdmiCoding creates it lazily, because
		/// the deserializing constructor never assigns it.
		/// </summary>
		private HdmiCoding m_HdmiCoding;
		/// <summary>
		/// Bit text of the three header bytes. PacketType reads its first eight characters, and a
		/// null or empty value makes the type NotDefined.
		/// </summary>
		private string m_Header;
		/// <summary>
		/// Bit text of the content bytes. It is not refreshed when sHeader or bHeader rewrite only
		/// the header bytes.
		/// </summary>
		private string m_Data;
		/// <summary>
		/// The bytes that are sent: the header at indices 0 to 2 and the content from index 3. Its
		/// length is 3 plus the content length, e.g. 31 for 28 content bytes.
		/// </summary>
		private byte[] m_bPacket;
		/// <summary>
		/// One label per content byte. Once built it always has 28 entries, however many content
		/// bytes the packet holds.
		/// </summary>
		private string[] dataDescription;
		private string[] headerDescription;
		
		/// <summary>Indicates if packet is sent when Datapackets are activated</summary>
		public bool Enabled;
		/// <summary>
		/// Explicite constructor
		/// </summary>
		/// <param name="dp">PAcket to clone</param>
		public DataPacket(DataPacket dp)
		{
			// The text fields and labels start empty and are rebuilt from the cloned bytes by the
			// bPacket setter. If the source holds fewer than three bytes, the setter ignores the
			// copy and m_bPacket stays null.
			m_Header = null;
			m_Data = null;
			dataDescription = null;
			headerDescription = null;
			Enabled = dp.Enabled;
			m_HdmiCoding = new HdmiCoding();
			// This assigns a copy of the source's array, so the two packets do not share one
			// byte buffer.
			bPacket = dp.bPacket == null ? null : (byte[])dp.bPacket.Clone();
		}

		/// <summary>
		/// Explicit constructor
		/// </summary>
		/// <param name="pPacket">header bytes followed by the packet content</param>
		public DataPacket(byte[] pPacket)
		{
			m_Header = null;
			m_Data = null;
			dataDescription = null;
			headerDescription = null;
			// The bPacket setter keeps the given array by reference, so later in-place header
			// writes by sHeader or bHeader also change the caller's array. Null or an array under
			// three bytes leaves the bytes, text and labels null.
			m_bPacket = null;
			m_HdmiCoding = new HdmiCoding();
			Enabled = true;
			bPacket = pPacket;
		}
		/// <summary>
		/// Empty constructor.
		/// </summary>
		/// <remarks>
		/// There is not any useful default value.
		/// </remarks>
		public DataPacket() : this(new byte[27]) {}

		public string sHeader
		{
			get{return m_Header;}
			set
			{
				// The check treats each header byte as eight characters of bit text, so three
				// bytes need exactly 24. A null value throws NullReferenceException here instead.
				if (value.Length != 24)
				{
					throw new Exception("Invalid Header size, needs to have 3 bytes");
				}
				m_Header = value;
				InitHdmiCoding();
				byte[] ba = m_HdmiCoding.Bin2ByteArray(sHeader);
				// Only an absent or too short array is replaced. Otherwise the three header bytes
				// are overwritten in place, and the content bytes and m_Data keep their old
				// values.
				if (m_bPacket == null || m_bPacket.Length < 3)
				{
					m_bPacket = new byte[3];
				}
				for (int i = 0; i < 3; i++)
				{
					m_bPacket[i] = ba[i];
				}
				// The labels are rebuilt because the first header byte, and with it the type, may
				// have changed.
				InitDescriptions();
			}
		}

		public string sData
		{
			get {return m_Data;}
			set 
			{
				m_Data = value;
				// There is no InitHdmiCoding call here, so this relies on the converter already
				// existing. It also relies on m_bPacket holding at least the three header bytes
				// that are copied below.
				byte[] ba = m_HdmiCoding.Bin2ByteArray(value);
				// The packet is rebuilt at header size plus the new content size, so the content
				// can grow or shrink; e.g. 10 content bytes give a 13-byte array. No limit is
				// checked here, since bData enforces 28. The labels stay as they are because the
				// header is unchanged.
				var temp = new byte[ba.Length + 3];
				for (int i = 0; i < 3; i++)
				{
					temp[i] = m_bPacket[i];
				}
				for (int i = 3; i < temp.Length; i++)
				{
					temp[i] = ba[i - 3];
				}
				m_bPacket = temp;
			}
		}

		public string[] DataDescription
		{
			get {return dataDescription;}
		}

		public string[] HeaderDescription
		{
			get {return headerDescription;}
		}

		public byte[] bHeader
		{
			get
			{
				// Returns a fresh three-byte copy, so changing it does not alter the packet. It
				// returns null when the packet lacks a full header.
				if (m_bPacket == null || m_bPacket.Length < 3)
				{
					return null;
				}
				byte[] tmpPacket = new byte[3];
				for (int i = 0; i < 3; i++)
				{
					tmpPacket[i] = m_bPacket[i];
				}
				return tmpPacket;
			}
			set
			{
				// A null header only clears the text to empty, which makes PacketType NotDefined.
				// The header bytes and the labels are left untouched.
				if (value == null)
				{
					m_Header = "";
					return;
				}
				if (value.Length != 3)
				{
					throw new Exception("Invalid byte array length, must be 3 for the packet header.");
				}
				InitHdmiCoding();
				if (m_bPacket == null || m_bPacket.Length < 3)
				{
					m_bPacket = new byte[3];
				}
				for (int i = 0; i < 3; i ++)
				{
					m_bPacket[i] = value[i];
				}
				// The text is made from the value after the bytes are written, so m_Header matches
				// bytes 0 to 2 before the labels are rebuilt from it.
				m_Header = m_HdmiCoding.ByteArray2Bin(value);
				InitDescriptions();	
			}
		}

		public byte[] bData
		{
			get
			{
				// Needs at least one content byte, so a header-only packet yields null rather than
				// an empty array. Otherwise it returns a copy of bytes 3 onward.
				if (m_bPacket == null || m_bPacket.Length < 4)
				{
					return null;
				}
				byte[] tmpPacket = new byte[m_bPacket.Length - 3];
				for (int i = 3; i < m_bPacket.Length; i ++)
				{
					tmpPacket[i - 3] = m_bPacket[i];
				}
				return tmpPacket;
			}
			set
			{
				// As with bHeader, null only clears the text and leaves the content bytes in
				// place.
				if (value == null)
				{
					m_Data = "";
					return;
				}
				if (value.Length > 28)
				{
					throw new Exception("Invalid byte array length, must 28 or less for the packet content.");
				}
				InitHdmiCoding();
				// The bytes pass through bit text and back in the sData setter, which is what
				// resizes and rewrites the packet.
				sData = m_HdmiCoding.ByteArray2Bin(value);
			}
		}
		public byte[] bPacket
		{
			get
			{
				// Returns the internal array itself. Editing its elements changes what is sent,
				// but does not refresh m_Header, m_Data or the labels.
				return m_bPacket;
			}
			set
			{
				// Null or an array shorter than the header is ignored silently, and the previous
				// packet is kept.
				if (value == null || value.Length < 3)
				{
					return;
				}
				m_bPacket = value;
				InitHdmiCoding();
				byte[] tmpHeader = new byte[3];
				for (int i = 0; i < 3; i ++)
				{
					tmpHeader[i] = value[i];
				}
				// For a three-byte, header-only array this is empty, so m_Data becomes the text of
				// no bytes.
				var tmpData = new byte[value.Length - 3];
				for (int i = 3; i < value.Length; i ++)
				{
					tmpData[i - 3] = value[i];
				}
				m_Header = m_HdmiCoding.ByteArray2Bin(tmpHeader);
				m_Data = m_HdmiCoding.ByteArray2Bin(tmpData);
				InitDescriptions();	
			}
		}
		/// <summary>
		/// Fills the label tables from PacketType, which reads m_Header, so m_Header must be set
		/// before this runs. The header table has 3 entries, with entry 0 always "Header ID".
		/// </summary>
		private void InitDescriptions()
		{
			headerDescription = new string[3];
			headerDescription[0] = "Header ID";
			switch (PacketType)
			{
				case DataPacketE.Null:
					headerDescription[1] = "Null Byte";
					headerDescription[2] = "Null Byte";
					break;
				case DataPacketE.ACP		:
					headerDescription[1] = "ACP Type";
					headerDescription[2] = "Null Byte";
					break;
				case DataPacketE.AudioClock		:
					headerDescription[1] = "Null Byte";
					headerDescription[2] = "Null Byte";
					break;
				case DataPacketE.AudioInfo		:
					headerDescription[1] = "Version Number=0x01";
					headerDescription[2] = "Length=0x0A";
					break;
				case DataPacketE.AudioSample	:
					headerDescription[1] = "0|0|0|layout|sample_present.sp3|sample_present.sp2|sample_present.sp1|sample_present.sp0";
					headerDescription[2] = "B.3|B.2|B.1|B.0|sample_flat.sp3|sample_flat.sp2|sample_flat.sp1|sample_flat.sp0";
					break;
				case DataPacketE.AviInfo		:
					headerDescription[1] = "Version= 0x02";
					headerDescription[2] = "0|0|0|Length=13 (0x0D)";
					break;
				case DataPacketE.DST		:
					headerDescription[1] = "Null Byte";
					headerDescription[2] = "Null Byte";
					break;
				case DataPacketE.GamutMetaData		:
					headerDescription[1] = "Null Byte";
					headerDescription[2] = "Null Byte";
					break;
				case DataPacketE.GeneralControl		:
					headerDescription[1] = "Null Byte";
					headerDescription[2] = "Null Byte";
					break;
				case DataPacketE.HBR		:
					headerDescription[1] = "Null Byte";
					headerDescription[2] = "Null Byte";
					break;
				case DataPacketE.ISRC1		:
					headerDescription[1] = "Null Byte";
					headerDescription[2] = "Null Byte";
					break;
				case DataPacketE.ISRC2		:
					headerDescription[1] = "Null Byte";
					headerDescription[2] = "Null Byte";
					break;
				case DataPacketE.MpegInfo		:
					headerDescription[1] = "Version Number=0x01";
					headerDescription[2] = "Length=0x0A";
					break;
				case DataPacketE.OneBitAudio		:
					headerDescription[1] = "Null Byte";
					headerDescription[2] = "Null Byte";
					break;
				case DataPacketE.SPD		:
					headerDescription[1] = "Version Number=0x01";
					headerDescription[2] = "Length=0x19";
					break;
				case DataPacketE.VendorSpecific	:
					headerDescription[1] = "Version=0x01";
					headerDescription[2] = "000|Length";
					break;
				case DataPacketE.Arbitrary		:
					headerDescription[1] = "Undefined";
					headerDescription[2] = "Undefined";
					break;
				case DataPacketE.NotDefined		:
					headerDescription[1] = "Undefined";
					headerDescription[2] = "Undefined";
					break;
			}
			// Each case below fills all 28 entries, mostly by padding the unused ones with a fixed
			// label.
			dataDescription = new string[28];
			switch (PacketType)
			{
				case DataPacketE.Null:
					for(int i = 0; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.ACP		:
					for(int i = 0; i < 28; i ++)
					{
						dataDescription[i] = "ACP Type Dependend";
					}
					break;
				case DataPacketE.AudioClock		:
					dataDescription[0] = "Null Byte";
					dataDescription[1] = "0|0|0|0|CTS.19|CTS.18|CTS.17|CTS.16";
					dataDescription[2] = "CTS.15|CTS.14|CTS.13|CTS.12|CTS.11|CTS.10|CTS.9|CTS.8";
					dataDescription[3] = "CTS.7|CTS.6|CTS.5|CTS.4|CTS.3|CTS.2|CTS.1|CTS.0";
					dataDescription[4] = "0|0|0|0|N.19|N.18|N.17|N.16";
					dataDescription[5] = "N.15|N.14|N.13|N.12|N.11|N.10|N.9|N.8";
					dataDescription[6] = "N.7|N.6|N.5|N.4|N.3|N.2|N.1|N.0";
					for(int i = 7; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.AudioInfo		:
					dataDescription[0] = "Checksum";
					dataDescription[1] = "CT3|CT2|CT1|CT0|0|CC2|CC1|CC0";
					dataDescription[2] = "0|0|0|SF2|SF1|SF0|SS1|SS0";
					dataDescription[3] = "Format";
					dataDescription[4] = "CA7|CA6|CA5|CA4|CA3|CA2|CA1|CA0";
					dataDescription[5] = "DM_INH|LSV3|LSV2|LSV1|LSV0|0|LFEP BL1|LFEP BL0";
					for(int i = 6; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.AudioSample	:
					dataDescription[0] = "L.11|L.10|L.9|L.8|L.7|L.6|L.5|L.4";
					dataDescription[1] = "L.19|L.18|L.17|L.16|L.15|L.14|L.13|L.12";
					dataDescription[2] = "L.27|L.26|L.25|L.24|L.23|L.22|L.21|L.20";
					dataDescription[3] = "R.11|R.10|R.9|R.8|R.7|R.6|R.5|R.4";
					dataDescription[4] = "R.19|R.18|R.17|R.16|R.15|R.14|R.13|R.12";
					dataDescription[5] = "R.27|R.26|R.25|R.24|R.23|R.22|R.21|R.20";
					dataDescription[6] = "P_R|C_R|U_R|V_R|P_L|C_L|U_L|V_L";
					// The seven labels of one subpacket are repeated into blocks 7-13, 14-20 and
					// 21-27, each pass copying the block just filled. For example, with j=2 and
					// i=0, entry 21 takes entry 14, which came from entry 7 and so from entry 0.
					for(int j = 0; j < 3; j ++)
					{
						for(int i = 0; i < 7; i ++)
						{
							dataDescription[i + (j + 1) * 7] = dataDescription[i + j * 7];
						}
					}
					break;
				case DataPacketE.AviInfo		:
					dataDescription[0] = "Checksum";
					dataDescription[1] = "0|Y1|Y0|A0|B1|B0|S1|S0";
					dataDescription[2] = "C1|C0|M1|M0|R3|R2|R1|R0";
					dataDescription[3] = "ITC|EC2|EC1|EC0|Q1|Q0|SC1|SC0";
					dataDescription[4] = "0|VIC6|VIC5|VIC4|VIC3|VI2|VIC1|VIC0";
					dataDescription[5] = "YQ1|YQ0|CN1|CN0|PR3|PR2|PR1|PR0";
					dataDescription[6] = "Line Number of End of Top Bar (lower 8 bits)";
					dataDescription[7] = "Line Number of End of Top Bar (upper 8 bits)";
					dataDescription[8] = "Line Number of Start of Bottom Bar (lower 8 bits)";
					dataDescription[9] = "Line Number of Start of Top Bar (upper 8 bits)";
					dataDescription[10] = "Pixel Number of End of Left Bar (lower 8 bits)";
					dataDescription[11] = "Pixel Number of End of Left Bar (upper 8 bits)";
					dataDescription[12] = "Pixel Number of Start of Right Bar (lower 8 bits)";
					dataDescription[13] = "Pixel Number of Start of Right Bar (upper 8 bits)";
					for(int i = 14; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.DST		:
					for(int i = 0; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.Arbitrary		:
					for(int i = 0; i < 28; i ++)
					{
						dataDescription[i] = "Undefined";
					}
					break;
				case DataPacketE.GamutMetaData		:
					for(int i = 0; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.GeneralControl		:
					dataDescription[0] = "000|Clear_AvMute|000|Set_AvMute";
					dataDescription[1] = "PP3|PP2|PP1|PP0|CD3|CD2|CD1|CD0";
					dataDescription[2] = "0000000|Default_Phase";
					for(int i = 3; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.HBR		:
					for(int i = 0; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.ISRC1		:
					for(int i = 0; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.ISRC2		:
					for(int i = 0; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.MpegInfo		:
					dataDescription[0] = "Bit rate (bits 7..0)";
					dataDescription[1] = "Bit rate (bits 15..8)";
					dataDescription[2] = "Bit rate (bits 23..16)";
					dataDescription[3] = "Bit rate (bits 31..24)";
					dataDescription[4] = "000|FR0|00|MF1|MF0";
					for(int i = 5; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.OneBitAudio		:
					for(int i = 0; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.SPD		:
					// Entries 0-7 name vendor characters 1-8 and entries 8-23 product characters
					// 1-16. Entry 24 is the source information.
					for(int i = 0; i < 8; i ++)
					{
						dataDescription[i] = "Vendor Name Character " + (i + 1).ToString();
					}
					for(int i = 0; i < 16; i ++)
					{
						dataDescription[i + 8] = "Product Description Character " + (i + 1).ToString();
					}
					dataDescription[24] = "Source Information";
					for(int i = 25; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.VendorSpecific 	:
					dataDescription[0] = "Checksum";
					dataDescription[1] = "24bit IEEE Registration Identifier Byte0 0x03";
					dataDescription[2] = "24bit IEEE Registration Identifier Byte1 0x0C";
					dataDescription[3] = "24bit IEEE Registration Identifier Byte2 0x00";
					dataDescription[4] = "HDMI_Video_Format|0000|Y420";
					dataDescription[5] = "HDMI_VIC/(3D_Structure|0000)";
					dataDescription[6] = "3D_Ext_Data|0000 if HDMI_Video Format=3D(=010)";
					for(int i = 7; i < 28; i ++)
					{
						dataDescription[i] = "Null Byte";
					}
					break;
				case DataPacketE.NotDefined		:
					for(int i = 0; i < 28; i ++)
					{
						dataDescription[i] = "Not Defined";
					}
					break;
			}
		}
		/// <summary>
		/// The setters call this before converting, since the deserializing constructor never
		/// assigns the converter.
		/// </summary>
		private void InitHdmiCoding()
		{
			if (m_HdmiCoding == null)
			{
				m_HdmiCoding = new HdmiCoding();
			}
		}

		public DataPacketE PacketType
		{
			get
			{
				DataPacketE pType = DataPacketE.NotDefined;
				// Null, or fewer than eight characters, gives NotDefined; e.g. the empty text left
				// by a null bHeader.
				if (m_Header == null || m_Header.Length < 8)
				{
					return pType;
				}
				
				// Only the first eight characters, the text of the first header byte, decide the
				// type. Any pattern not listed stays NotDefined.
				string sType = m_Header.Substring(0, 8);
 				switch (sType)
				{
					case "00000000"	: pType = DataPacketE.Null			;	break;
					case "10000000"	: pType = DataPacketE.AudioClock	;	break;
					case "01000000"	: pType = DataPacketE.AudioSample	;	break;
					case "11000000"	: pType = DataPacketE.GeneralControl;	break;
					case "00100000"	: pType = DataPacketE.ACP			;	break;
					case "10100000"	: pType = DataPacketE.ISRC1			;	break;
					case "01100000"	: pType = DataPacketE.ISRC2			;	break;
					case "11100000"	: pType = DataPacketE.OneBitAudio	;	break;
					case "00010000"	: pType = DataPacketE.DST			;	break;
					case "10010000"	: pType = DataPacketE.HBR			;	break;
					case "01010000"	: pType = DataPacketE.GamutMetaData	;	break;
					case "10000001"	: pType = DataPacketE.VendorSpecific;	break;
					case "01000001"	: pType = DataPacketE.AviInfo		;	break;
					case "11000001"	: pType = DataPacketE.SPD			;	break;
					case "00100001"	: pType = DataPacketE.AudioInfo		;	break;
					case "10100001"	: pType = DataPacketE.MpegInfo		;	break;
				}
				return pType;
			}
		}
		#region Serialization
		/// <summary>
		/// Only the two stored values are read; the converter, text and labels come from the
		/// bPacket setter. A stored null or short array leaves the packet empty.
		/// </summary>
		public DataPacket(SerializationInfo info, StreamingContext context)
		{
			Enabled = info.GetBoolean("Enabled");
			bPacket = info.GetValue("Data", typeof(byte[])) as byte[];
		}
		/// <inheritdoc/>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Enabled", Enabled);
			// The raw bytes are enough, because all other state except Enabled is derived from
			// them on load.
			info.AddValue("Data", m_bPacket);
		}
		#endregion
	}
}
