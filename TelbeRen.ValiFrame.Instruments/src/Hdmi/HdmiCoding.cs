using System.Text;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
	/// <summary>
	/// Converts between byte arrays and bit strings of 8 characters per byte, each byte written
	/// least-significant bit first (0x81 is "10000001", 0x01 is "10000000").
	/// </summary>
	public class HdmiCoding
	{
		/// <summary>
		/// Bit string to bytes. Every '1' sets its bit, any other character leaves it 0; a last
		/// group shorter than 8 characters fills the low bits of the last byte.
		/// </summary>
		public byte[] Bin2ByteArray(string bits)
		{
			var bytes = new byte[(bits.Length + 7) / 8];
			for (int i = 0; i < bits.Length; i++)
			{
				if (bits[i] == '1')
				{
					bytes[i / 8] |= (byte)(1 << (i % 8));
				}
			}
			return bytes;
		}

		/// <summary>
		/// Bytes to bit string, 8 characters per byte, least-significant bit first.
		/// </summary>
		public string ByteArray2Bin(byte[] bytes)
		{
			var sb = new StringBuilder(bytes.Length * 8);
			foreach (byte b in bytes)
			{
				for (int bit = 0; bit < 8; bit++)
				{
					sb.Append((b >> bit & 1) == 1 ? '1' : '0');
				}
			}
			return sb.ToString();
		}
	}
}
