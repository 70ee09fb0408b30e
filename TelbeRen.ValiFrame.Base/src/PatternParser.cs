/*
 * Turns text pattern and sequence descriptions into bit strings, per-channel byte arrays and
 * DataSequence values, and converts between binary, hex and 8b/10b symbol text. ReadSequence reads
 * a sequence file, or builds a built-in one for Default.seq, and hands it to ParseSequence.
 * ParseSequence splits the text into Blocks and Sequence sections and turns each block item into a
 * bit string through ParseData, taking the data inline or from a file read by ReadFile. SetData
 * stores the pattern text in m_HsPattern, and ParseSequence reuses it for UI and LUI items, so
 * SetData has to run before such sequences are parsed. ReadHexByteToken expands hex tokens,
 * including range and repeat forms, for both ParseData and ParseDataFormat1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace TelbeRen.ValiFrame.Base
{
	public class PatternParser
	{
		/// <summary>
		/// Pattern text set by SetData and returned by GetHsDataString; ParseSequence reads it for
		/// UI and LUI items, so it is null until SetData has run.
		/// </summary>
		protected string m_HsPattern;

		/// <summary>
		/// Number of channels that DivideBinaryToChannels splits a bit string into;
		/// ParseDataFormat1 takes its own channel count instead.
		/// </summary>
		protected int m_Channels;

		/// <summary>
		/// Set true by SetData for plain text or for a Format header without ':'; nothing in this
		/// class sets it back to false.
		/// </summary>
		public bool IsSimpleFile;

		public PatternParser(int channels)
		{
			m_Channels = channels;
		}

		public string GetHsDataString()
		{
			return m_HsPattern;
		}

		/// <summary>
		/// Joins every line not starting with '#' into one string and makes sure each line ends
		/// with a space, so tokens on adjacent lines stay apart: lines "AA BB" and "CC" give "AA BB
		/// CC ". Throws when the file does not exist.
		/// </summary>
		public string ReadFile(string filename)
		{
			string filecontent = "";
			if (File.Exists(filename))
			{
				StreamReader file = new StreamReader(filename);
				while (true)
				{
					string line = file.ReadLine();
					if (line == null)
					{
						break;
					}
					if (!line.StartsWith("#"))
					{
						filecontent += line;
						if (!line.EndsWith(" ")) filecontent += " ";
					}
				}
				file.Close();
			}
			else
			{
				throw new Exception("File " + filename + " not found. Check Sequence file.");
			}
			return filecontent;
		}

		/// <summary>
		/// Stores pattern text in m_HsPattern. Text starting with "Format" that contains ':' is
		/// rebuilt part by part with a ':' after each part, so "Format:AB" becomes "Format:AB:".
		/// Anything else is stored unchanged and marks IsSimpleFile.
		/// </summary>
		public void SetData(string bytes)
		{
			m_HsPattern = "";
			if (bytes.StartsWith("Format"))
			{
				string[] bytelines = bytes.Split(':');
				if (bytelines.Length == 1)
				{
					IsSimpleFile = true;
					m_HsPattern = bytes;
					return;
				}
				for (int line = 0; line < bytelines.Length; line++)
				{
					m_HsPattern = m_HsPattern + bytelines[line] + ":";
				}
			}
			else
			{
				IsSimpleFile = true;
				m_HsPattern = bytes;
			}
		}

		/// <summary>
		/// Packs a bit string into two-digit uppercase hex bytes. Spaces, commas, CR, LF and tabs
		/// are removed first, the bits are taken eight at a time, and a short final group is padded
		/// with '0' on the right. Any character other than '1' counts as 0. With lsb the first bit
		/// of a group is bit 0, otherwise bit 7, so "100000011" gives "81, 80" MSB-first and "81,
		/// 01" LSB-first.
		/// </summary>
		public string ConvertBinaryToHex(bool lsb, string binaryString, bool commaSeparated = true)
		{
			binaryString = binaryString.Replace(" ", "");
			binaryString = binaryString.Replace(",", "");
			binaryString = binaryString.Replace("\r", "");
			binaryString = binaryString.Replace("\n", "");
			binaryString = binaryString.Replace("\t", "");
			StringBuilder hexWord = new StringBuilder(binaryString.Length / 4);
			for (int i = 0; i < binaryString.Length; i += 8)
			{
				int value = 0;
				string p;
				if (i + 8 < binaryString.Length)
				{
					p = binaryString.Substring(i, 8);
				}
				else
				{
					p = binaryString.Substring(i);
				}
				while (p.Length < 8)
				{
					p += "0";
				}
				byte pos;
				if (lsb)
				{
					pos = 0x01;
				}
				else
				{
					pos = 0x80;
				}
				for (int j = 0; j < 8; j++)
				{
					if (p[j] == '1') value += pos;
					if (lsb)
					{
						pos <<= 1;
					}
					else
					{
						pos >>= 1;
					}
				}
				// Pads single-digit values such as 0x5 to "05" so every byte takes two characters.
				string r = value.ToString("X");
				if (r.Length == 1) r = "0" + r;
				if (commaSeparated)
				{
					hexWord.Append(r + ", ");
				}
				else
				{
					hexWord.Append(r);
				}
			}
			// Drops the trailing ", " left by the last byte; an empty input returns an empty
			// string.
			if (hexWord.Length > 2 && commaSeparated)
			{
				hexWord.Remove(hexWord.Length - 2, 2);
			}
			return hexWord.ToString();
		}

		/// <summary>
		/// Uses the same grouping, padding and bit order as ConvertBinaryToHex but returns the byte
		/// values themselves: "1" gives {0x80} MSB-first and {0x01} LSB-first.
		/// </summary>
		public byte[] ConverBinaryToBytes(bool lsb, string binaryString)
		{
			List<byte> byteList = new List<byte>();
			binaryString = binaryString.Replace(" ", "");
			binaryString = binaryString.Replace(",", "");
			binaryString = binaryString.Replace("\r", "");
			binaryString = binaryString.Replace("\n", "");
			binaryString = binaryString.Replace("\t", "");
			for (int i = 0; i < binaryString.Length; i += 8)
			{
				byte value = 0;
				string p;
				if (i + 8 < binaryString.Length)
				{
					p = binaryString.Substring(i, 8);
				}
				else
				{
					p = binaryString.Substring(i);
				}
				while (p.Length < 8)
				{
					p += "0";
				}
				byte pos;
				if (lsb)
				{
					pos = 0x01;
				}
				else
				{
					pos = 0x80;
				}
				for (int j = 0; j < 8; j++)
				{
					if (p[j] == '1') value += pos;
					if (lsb)
					{
						pos <<= 1;
					}
					else
					{
						pos >>= 1;
					}
				}
				byteList.Add(value);
			}
			return byteList.ToArray();
		}

		/// <summary>
		/// Expands hex text into bits by parsing it as one channel through ParseDataFormat1, so
		/// range and repeat tokens work here too. Each byte gives eight bits, bit 7 first, or bit 0
		/// first with lsb. A positive wordSize puts ", " after every wordSize bits, so 0x0F with
		/// wordSize 4 gives "0000, 1111", or "1111, 0000" with lsb.
		/// </summary>
		public string ConvertHexToBinary(bool lsb, int wordSize, string hexString)
		{
			byte[][] hexData = ParseDataFormat1(1, hexString);
			if (hexData[0] == null)
			{
				return "";
			}
			StringBuilder binString = new StringBuilder(hexData[0].Length * 10);
			int count = 0;
			foreach (byte p in hexData[0])
			{
				byte pos;
				if (lsb)
				{
					pos = 0x01;
				}
				else
				{
					pos = 0x80;
				}
				for (int j = 0; j < 8; j++)
				{
					if ((pos & p) == 0)
					{
						binString.Append('0');
					}
					else
					{
						binString.Append('1');
					}
					if (lsb)
					{
						pos <<= 1;
					}
					else
					{
						pos >>= 1;
					}
					count++;
					if (wordSize > 0 && count % wordSize == 0)
					{
						binString.Append(", ");
					}
				}
			}
			// Removes the separator written after the final group when the bit count is a multiple
			// of wordSize.
			if (wordSize > 0 && count % wordSize == 0 && binString.Length >= 2)
				binString.Remove(binString.Length - 2, 2);
			return binString.ToString();
		}

		/// <summary>
		/// Encodes each symbol token through CodingTable8b10b.Get10bBinary and threads the running
		/// disparity through every call and back to the caller, so consecutive calls can continue
		/// one stream. An empty result throws. With lsb each 10-bit code is reversed before it is
		/// joined with ", ".
		/// </summary>
		public string Convert10bSymbolsToBinary(bool lsb, ref int disparity, string symbolsText)
		{
			string binString;
			StringBuilder binaryData;
			string[] symbols;
			symbols = symbolsText.Split(',', ';', ' ', '\t', '\r', '\n');
			binaryData = new StringBuilder(symbols.Length * 10);
			foreach (string symb in symbols)
			{
				if (symb != "")
				{
					binString = CodingTable8b10b.Get10bBinary(symb, ref disparity);
					if (binString == "")
					{
						throw new Exception("Found invalid Symbol: " + symb + ". Please check syntax.");
					}
					if (lsb)
					{
						binaryData.Append(RevertString(binString));
					}
					else
					{
						binaryData.Append(binString);
					}
					binaryData.Append(", ");
				}
			}
			if (binaryData.Length >= 2) binaryData.Remove(binaryData.Length - 2, 2);
			return binaryData.ToString();
		}

		/// <summary>
		/// Returns the characters in reverse order, e.g. "0011" becomes "1100"; used here to put a
		/// 10-bit code LSB-first.
		/// </summary>
		public string RevertString(string s)
		{
			string output = "";
			for (int i = s.Length - 1; i >= 0; i--)
			{
				output += s[i].ToString();
			}
			return output;
		}

		/// <summary>
		/// Decodes a bit stream into 8b/10b symbol names. Separators are removed first, then
		/// leading runs of eight '0's are dropped as whole bytes, and eight bits are cut from the
		/// end while the text ends in ten '0's. The rest is read in 10-bit blocks from the start. A
		/// short tail is ignored, and a block the table cannot name becomes "INV".
		/// </summary>
		public string Convert10bitBinaryTo10bSymbols(string binaryString)
		{
			binaryString = binaryString.Replace(" ", "");
			binaryString = binaryString.Replace(",", "");
			binaryString = binaryString.Replace("\r", "");
			binaryString = binaryString.Replace("\n", "");
			binaryString = binaryString.Replace("\t", "");
			while (binaryString.StartsWith("00000000"))
			{
				binaryString = binaryString.Substring(8);
			}
			while (binaryString.EndsWith("0000000000"))
			{
				binaryString = binaryString.Substring(0, binaryString.Length - 8);
			}
			StringBuilder binSymbols = new StringBuilder(binaryString.Length / 4);
			int disparity = 0;
			for (int i = 0; i < binaryString.Length; i += 10)
			{
				if (binaryString.Length < i + 10)
				{
					break;
				}
				string block = binaryString.Substring(i, 10);
				string sym = CodingTable8b10b.GetSymbol(block, CodingTable8b10b.KCodeType.MipiMPhyCode, unknownToXXX: false);
				if (sym == "")
				{
					sym = "INV";
				}
				else
				{
					disparity += CodingTable8b10b.GetDisparity(block);
				}
				binSymbols.Append(sym + ", ");
			}
			if (binSymbols.Length > 2)
			{
				binSymbols.Remove(binSymbols.Length - 2, 2);
			}
			return binSymbols.ToString();
		}
		/// <summary>
		/// Writes the eight bits of data as '0'/'1'. The byte mask ends the loop itself: shifting
		/// 0x80 left or 0x01 right gives 0, so each branch emits exactly eight characters. For
		/// example 0x01 gives "10000000" LSB-first and "00000001" MSB-first.
		/// </summary>
		public string ConvertByteToBinary(bool lsbFirst, byte data)
		{
			string bits = "";
			byte pos = 0x01;
			if (lsbFirst)
			{
				pos = 0x01;
				while (pos != 0)
				{
					if ((data & pos) != 0)
					{
						bits += "1";
					}
					else
					{
						bits += "0";
					}
					pos <<= 1;
				}
			}
			else
			{
				pos = 0x80;
				while (pos >= 0x01)
				{
					if ((data & pos) != 0)
					{
						bits += "1";
					}
					else
					{
						bits += "0";
					}
					pos >>= 1;
				}
			}
			return bits;
		}

		/// <summary>
		/// Uses the same trimming and 10-bit framing as Convert10bitBinaryTo10bSymbols, but asks
		/// GetSymbol with unknownToXXX set. Any block for which it still returns an empty string is
		/// left out of the output instead of being marked.
		/// </summary>
		public string ConvertBinaryTo8bSymbols(string binaryString)
		{
			binaryString = binaryString.Replace(" ", "");
			binaryString = binaryString.Replace(",", "");
			binaryString = binaryString.Replace("\r", "");
			binaryString = binaryString.Replace("\n", "");
			binaryString = binaryString.Replace("\t", "");
			while (binaryString.StartsWith("00000000"))
			{
				binaryString = binaryString.Substring(8);
			}
			for (; binaryString.EndsWith("0000000000"); binaryString = binaryString.Substring(0, binaryString.Length - 8))
			{
			}
			StringBuilder binSymbols = new StringBuilder(binaryString.Length / 4);
			int disparity = 0;
			for (int i = 0; i < binaryString.Length; i += 10)
			{
				if (binaryString.Length < i + 10)
				{
					break;
				}
				string block = binaryString.Substring(i, 10);
				string sym = CodingTable8b10b.GetSymbol(block, CodingTable8b10b.KCodeType.MipiMPhyCode, unknownToXXX: true);
				if (sym != "")
				{
					disparity += CodingTable8b10b.GetDisparity(block);
					binSymbols.Append(sym + ", ");
				}
			}
			if (binSymbols.Length > 2)
			{
				binSymbols.Remove(binSymbols.Length - 2, 2);
			}
			return binSymbols.ToString();
		}

		/// <summary>
		/// Decodes 10-bit blocks starting at bit offset, without the leading and trailing zero
		/// trimming of the other decoders, so a caller can try different alignments. An empty
		/// lookup is shown as "N/A", which keeps each block's position in the list.
		/// </summary>
		public string TryConvertBinaryTo8bSymbols(string binaryString, int offset)
		{
			binaryString = binaryString.Replace(" ", "");
			binaryString = binaryString.Replace(",", "");
			binaryString = binaryString.Replace("\r", "");
			binaryString = binaryString.Replace("\n", "");
			binaryString = binaryString.Replace("\t", "");
			StringBuilder binSymbols = new StringBuilder(binaryString.Length / 4);
			int disparity = 0;
			for (int i = offset; i < binaryString.Length; i += 10)
			{
				if (binaryString.Length < i + 10)
				{
					break;
				}
				string block = binaryString.Substring(i, 10);
				string sym = CodingTable8b10b.GetSymbol(block, CodingTable8b10b.KCodeType.MipiMPhyCode, unknownToXXX: true);
				if (sym == "")
				{
					sym = "N/A";
				}
				else
				{
					disparity += CodingTable8b10b.GetDisparity(block);
				}
				binSymbols.Append(sym + ", ");
			}
			if (binSymbols.Length > 2)
			{
				binSymbols.Remove(binSymbols.Length - 2, 2);
			}
			return binSymbols.ToString();
		}

		/// <summary>
		/// Encodes each token through CodingTable8b10b.Get10bBinary with a disparity that starts at
		/// 0 for every call, reverses each code for lsb and joins the codes with ", ". A token that
		/// cannot be converted throws.
		/// </summary>
		public string ConvertHexBytesToBinary(bool lsb, string hexBytes)
		{
			string[] bytes = hexBytes.Split(',', ';', ' ', '\t', '\r', '\n');
			int disparity = 0;
			StringBuilder binaryData = new StringBuilder(bytes.Length * 12);
			foreach (string segment in bytes)
			{
				if (segment != "")
				{
					string binaryString = CodingTable8b10b.Get10bBinary(segment, ref disparity);
					if (binaryString == "")
					{
						throw new Exception("Could not convert hex bytes. Invalid token " + segment + ".");
					}
					if (lsb)
					{
						binaryData.Append(RevertString(binaryString));
					}
					else
					{
						binaryData.Append(binaryString);
					}
					binaryData.Append(", ");
				}
			}
			if (binaryData.Length >= 2) binaryData.Remove(binaryData.Length - 2, 2);
			return binaryData.ToString();
		}

		/// <summary>
		/// Turns a pattern description into a space-separated bit string. // comments are removed,
		/// then the text is split into tokens on commas, semicolons and white space. The tokens "s"
		/// and "u" switch symbol mode on and off and produce no data themselves.
		/// </summary>
		public string ParseData(string data)
		{
			StringBuilder binString = new StringBuilder();
			bool SymbolMode = false;
			while (data.Contains("//"))
			{
				int slashIndex = data.IndexOf("//");
				// A "//" comment runs to the next '\n', or to the end of the text without one.
				int EOL = data.IndexOf('\n', slashIndex);
				if (EOL < 0) EOL = data.Length;
				data = data.Remove(slashIndex, EOL - slashIndex);
			}
			string[] commalines = data.Split(new char[6] { ',', ';', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			// Text holding only comments or separators gives an empty string.
			if (commalines.Length == 0 || commalines[0].Length == 0)
			{
				return "";
			}
			int disparity = 0;
			for (int j = 0; j < commalines.Length; j++)
			{
				string segment = commalines[j];
				if (segment.ToLower() == "s")
				{
					SymbolMode = true;
					continue;
				}
				if (segment.ToLower() == "u")
				{
					SymbolMode = false;
					continue;
				}
				int repeat = 1;
				// A suffix N<count> repeats the token, so "AAN3" emits the bits of 0xAA three
				// times; a non-numeric count makes int.Parse throw.
				if (segment.Contains("N"))
				{
					int indexN = segment.IndexOf("N");
					repeat = int.Parse(segment.Substring(indexN + 1));
					segment = segment.Substring(0, indexN);
				}
				for (int k = 0; k < repeat; k++)
				{
					// In symbol mode the token goes to Get10bBinary with the disparity carried
					// across the whole text. Otherwise "0b" tokens pass their bits through
					// unchanged, and anything else is read as hex and written MSB-first, so "A5"
					// gives " 10100101".
					if (SymbolMode)
					{
						string binStr = CodingTable8b10b.Get10bBinary(segment, ref disparity);
						binString.Append(" " + binStr);
						continue;
					}
					if (segment.StartsWith("0b"))
					{
						binString.Append(" " + segment.Substring(2));
						continue;
					}
					List<byte> bytes2 = ReadHexByteToken(segment, 1);
					foreach (byte b in bytes2)
					{
						binString.Append(" " + ConvertByteToBinary(lsbFirst: false, b));
					}
				}
			}
			return binString.ToString();
		}

		/// <summary>
		/// Splits hex text into per-channel byte arrays. A "PRBS&lt;n&gt;" text gives each channel
		/// the single byte n instead of data, and a non-numeric n throws. Otherwise bytes from all
		/// tokens are dealt round-robin, and the channel index carries over between tokens: with
		/// two channels, "01 02 03" gives {01, 03} and {02}.
		/// </summary>
		public byte[][] ParseDataFormat1(int channels, string data)
		{
			byte[][] output;
			if (data.StartsWith("PRBS"))
			{
				if (!int.TryParse(data.Substring(4), out var polynom))
				{
					throw new Exception("Invalid File format for PRBS<polynome>.");
				}
				output = new byte[channels][];
				for (int ch = 0; ch < channels; ch++)
				{
					output[ch] = new byte[1] { (byte)polynom };
				}
				return output;
			}
			string[] bytestrings;
			bytestrings = data.Split(new char[6] { ',', ';', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			List<byte>[] outputLists;
			outputLists = new List<byte>[channels];
			int i = 0;
			while (i < channels)
			{
				outputLists[i] = new List<byte>();
				i++;
			}
			// Empty text still returns one empty array per channel.
			if (bytestrings.Length == 0 || bytestrings[0].Length == 0)
			{
				output = new byte[channels][];
				i = 0;
				while (i < channels)
				{
					output[i] = outputLists[i].ToArray();
					i++;
				}
				return output;
			}
			i = 0;
			for (int j = 0; j < bytestrings.Length; j++)
			{
				string hexword = bytestrings[j];
				List<byte> bytes = ReadHexByteToken(hexword, channels);
				foreach (byte b in bytes)
				{
					outputLists[i].Add(b);
					i++;
					if (i >= channels)
					{
						i = 0;
					}
				}
			}
			output = new byte[channels][];
			i = 0;
			while (i < channels)
			{
				output[i] = outputLists[i].ToArray();
				i++;
			}
			return output;
		}

		/// <summary>
		/// Expands one hex token into bytes after trimming it and removing a leading "0x".
		/// Five-character "AAxBB" gives the inclusive range, counting up or down, so "05x03" gives
		/// 05 04 03. "AAN&lt;n&gt;" gives n copies and "AAS&lt;n&gt;" gives n times channels
		/// copies. Anything else is read as pairs of hex digits, with a '0' put in front of odd
		/// lengths, so "ABC" gives 0A, BC. Invalid hex digits make byte.Parse throw.
		/// </summary>
		private List<byte> ReadHexByteToken(string sb, int channels)
		{
			List<byte> output = new List<byte>();
			sb = sb.Trim();
			if (sb.StartsWith("0x"))
			{
				sb = sb.Substring(2);
			}
			if (sb.Length == 0)
			{
				throw new VFException("HexByteToken too short: " + sb);
			}
			if (sb.Length == 5 && sb[2] == 'x')
			{
				int startByte = byte.Parse(sb.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
				int endByte = byte.Parse(sb.Substring(3), System.Globalization.NumberStyles.HexNumber);
				if (startByte < endByte)
				{
					for (int value = startByte; value <= endByte; value++)
					{
						output.Add((byte)value);
					}
				}
				else
				{
					for (int value = startByte; value >= endByte; value--)
					{
						output.Add((byte)value);
					}
				}
			}
			else if (sb.Length == 5 && sb[2] == 'c')
			{
				// Same range as the 'x' form, but each value is repeated channels times. When
				// ParseDataFormat1 deals these round-robin starting at channel 0, every channel
				// receives each value: "00c01" with two channels gives 00, 00, 01, 01, so each
				// channel gets 00 then 01.
				int firstByte = byte.Parse(sb.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
				int lastByte = byte.Parse(sb.Substring(3), System.Globalization.NumberStyles.HexNumber);
				if (firstByte < lastByte)
				{
					for (int i = firstByte; i <= lastByte; i++)
					{
						for (int j = 0; j < channels; j++)
						{
							output.Add((byte)i);
						}
					}
				}
				else
				{
					for (int value = firstByte; value >= lastByte; value--)
					{
						for (int ch = 0; ch < channels; ch++)
						{
							output.Add((byte)value);
						}
					}
				}
			}
			else if (sb.Length > 3 && sb[2] == 'N')
			{
				int count = int.Parse(sb.Substring(3));
				byte patchByte = byte.Parse(sb.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
				for (int n = 0; n < count; n++)
				{
					output.Add(patchByte);
				}
			}
			else if (sb.Length > 3 && sb[2] == 'S')
			{
				int length = int.Parse(sb.Substring(3));
				byte repeatByte = byte.Parse(sb.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
				for (int l = 0; l < length; l++)
				{
					for (int ch = 0; ch < channels; ch++)
					{
						output.Add(repeatByte);
					}
				}
			}
			else
			{
				if (sb.Length % 2 != 0)
				{
					sb = "0" + sb;
				}
				for (int index = 0; index < sb.Length; index += 2)
				{
					output.Add(byte.Parse(sb.Substring(index, 2), System.Globalization.NumberStyles.HexNumber));
				}
			}
			return output;
		}

		/// <summary>
		/// Builds a DataSequence from sequence text. The Blocks section holds block names, each
		/// followed by a comma-separated item list. The Sequence section then holds
		/// "&lt;number&gt;. [A:]&lt;name&gt;, &lt;loops&gt;" entries and may end in "LoopTo
		/// &lt;number&gt;". Blocks has to come first, because sequence entries look up blocks by
		/// name and write to output.Blocks.
		/// </summary>
		public DataSequence ParseSequence(string stepSequence, string patternPath)
		{
			DataSequence output = default(DataSequence);
			List<DataBlockDescription> dataDesc = new List<DataBlockDescription>();
			List<DataBlock> dataBlocks = new List<DataBlock>();
			// Turning the analyser marker's ':' into '!' keeps the split below from breaking "1.
			// A:Data,1" into two entries.
			stepSequence = stepSequence.Replace(".A:", ".A!");
			stepSequence = stepSequence.Replace(". A:", ". A!");
			string[] sequences = stepSequence.Split(':', '\n', ';');
			for (int k = 0; k < sequences.Length; k++)
			{
				string entry = sequences[k].Trim();
				if (entry.ToLower() == "blocks")
				{
					// Reads name and item-list pairs until the "sequence" entry, then steps k back
					// so the outer loop handles that entry next. Without a following Sequence
					// entry, k runs past the end of the array and the indexing throws.
					while (true)
					{
						k++;
						entry = sequences[k].Trim();
						if (entry.ToLower() == "sequence")
						{
							k--;
							break;
						}
						if (entry == "")
						{
							continue;
						}
						DataBlockDescription desc = default(DataBlockDescription);
						DataBlock newBlock = default(DataBlock);
						newBlock.Name = entry;
						// The entry after a block name is that block's item list.
						k++;
						entry = sequences[k].Trim();
						string[] datablocks = entry.Split(',');
						for (int i = 0; i < datablocks.Length; i++)
						{
							desc = default(DataBlockDescription);
							desc.RawMode = false;
							string datastr = datablocks[i].Trim();
							// B and R items are high-speed data, LB and LR items low-speed data,
							// and R and LR are flagged as raw. An LB or LR item may carry a
							// one-digit channel right after the prefix, as in LB2"...", which
							// becomes Number; without it Number is -1.
							if (datastr.StartsWith("B\"") || datastr.StartsWith("LB") || datastr.StartsWith("R\"") || datastr.StartsWith("LR"))
							{
								if (datastr.StartsWith("R\"") || datastr.StartsWith("LR"))
								{
									desc.RawMode = true;
								}
								if (datastr.StartsWith("B\"") || datastr.StartsWith("R\""))
								{
									desc.DescriptionType = PatternDataTypeE.HsData;
									if (datastr.EndsWith("\""))
									{
										datastr = datastr.Substring(2, datastr.Length - 3);
									}
									else
									{
										datastr = datastr.Substring(2, datastr.Length - 2);
									}
								}
								else
								{
									desc.DescriptionType = PatternDataTypeE.LsData;
									desc.Number = -1;
									string channel = datastr.Substring(2, 1);
									if (channel != "\"")
									{
										desc.Number = int.Parse(channel);
									}
									datastr = datastr.Substring(datastr.IndexOf('"') + 1);
									if (datastr.EndsWith("\""))
									{
										datastr = datastr.Substring(0, datastr.Length - 1);
									}
								}
								string filecontent = "";
								string path = "";
								// Content that contains a backslash or ends in .txt or .dat is a
								// file, resolved against patternPath when relative; anything else
								// is inline data.
								if (datastr.Contains("\\") || datastr.EndsWith(".txt") || datastr.EndsWith(".dat"))
								{
									path = datastr;
									if (!Path.IsPathRooted(path))
									{
										path = Path.Combine(patternPath, path);
									}
									filecontent = ReadFile(path);
								}
								else
								{
									filecontent = datastr;
									// Inline data with commas was split apart above, so the
									// following items are appended with spaces until one ends in
									// the closing quote. Running out of items throws.
									if (!datablocks[i].EndsWith("\""))
									{
										while (true)
										{
											i++;
											if (i >= datablocks.Length)
											{
												throw new Exception("Missing closing parentesis in " + newBlock.Name);
											}
											datastr = datablocks[i].Trim();
											if (datastr.EndsWith("\""))
											{
												filecontent = filecontent + " " + datastr.Substring(0, datastr.Length - 1);
												break;
											}
											filecontent = filecontent + " " + datastr;
										}
									}
									else if (filecontent.EndsWith("\""))
									{
										filecontent = filecontent.Substring(0, filecontent.Length - 1);
									}
								}
								// PRBS<n> content becomes a Prbs item numbered n; other content is
								// converted to a bit string by ParseData. Filename stays empty for
								// inline data.
								if (filecontent.StartsWith("PRBS"))
								{
									desc.DescriptionType = PatternDataTypeE.Prbs;
									if (!int.TryParse(filecontent.Substring(4), out var polynome))
									{
										throw new Exception("Could not read PRBS polynom in\"" + datastr + "\".");
									}
									desc.Number = polynome;
								}
								else
								{
									if (filecontent.StartsWith("\""))
									{
										filecontent = filecontent.Substring(1);
									}
									desc.Data = ParseData(filecontent);
								}
								desc.Filename = path;
							}
							else if (datastr.StartsWith("PRBS"))
							{
								if (!int.TryParse(datastr.Substring(4), out var prbsPolynom))
								{
									throw new Exception("Could not read PRBS polynom in\"" + datastr + "\".");
								}
								desc.DescriptionType = PatternDataTypeE.Prbs;
								desc.Number = prbsPolynom;
							}
							else if (datastr.StartsWith("PAUSE"))
							{
								// The character after PAUSE picks the level, '0' for Pause0 and
								// anything else for Pause1, and the rest is the length, so
								// PAUSE1100 is a Pause1 of 100.
								if (datastr.Substring(5, 1) == "0")
								{
									desc.DescriptionType = PatternDataTypeE.Pause0;
								}
								else
								{
									desc.DescriptionType = PatternDataTypeE.Pause1;
								}
								if (!int.TryParse(datastr.Substring(6), out var pauseLength))
								{
									throw new Exception("Could not read length of Pause in\"" + datastr + "\".");
								}
								desc.Number = pauseLength;
							}
							else if (datastr == "UI")
							{
								// UI and LUI reuse the pattern stored by SetData as high-speed or
								// low-speed data, or as a Prbs item when it starts with PRBS. The
								// filename is set to the item name.
								desc.DescriptionType = PatternDataTypeE.HsData;
								if (m_HsPattern.StartsWith("PRBS"))
								{
									desc.DescriptionType = PatternDataTypeE.Prbs;
									if (!int.TryParse(m_HsPattern.Substring(4), out var hsPolynom))
									{
										throw new Exception("Could not read length of Pause in\"" + datastr + "\".");
									}
									desc.Number = hsPolynom;
								}
								else
								{
									desc.Data = ParseData(m_HsPattern);
								}
								desc.Filename = "UI";
							}
							else if (datastr == "LUI")
							{
								desc.DescriptionType = PatternDataTypeE.LsData;
								if (m_HsPattern.StartsWith("PRBS"))
								{
									desc.DescriptionType = PatternDataTypeE.Prbs;
									if (!int.TryParse(m_HsPattern.Substring(4), out var lsPolynom))
									{
										throw new Exception("Could not read length of Pause in\"" + datastr + "\".");
									}
									desc.Number = lsPolynom;
								}
								else
								{
									desc.Data = ParseData(m_HsPattern);
								}
								desc.Filename = "LUI";
							}
							else if (datastr.ToLower() == "hsstart")
							{
								desc.DescriptionType = PatternDataTypeE.HsStart;
							}
							else if (datastr.ToLower() == "lsstart")
							{
								desc.DescriptionType = PatternDataTypeE.LsStart;
							}
							else if (datastr.ToLower() == "stall")
							{
								// Stall is a Pause0 with Number -1; squelch also uses -1, and pad
								// is a Pause0 of length 0.
								desc.DescriptionType = PatternDataTypeE.Pause0;
								desc.Number = -1;
							}
							else if (datastr.ToLower().StartsWith("lsstall") || datastr.ToLower() == "sleep" || datastr.ToLower() == "lssleep")
							{
								desc.DescriptionType = PatternDataTypeE.LsStall;
								// Only a name longer than eight characters has a length read from
								// index 7, so "LSStall12" gives 12; shorter names such as sleep
								// get 0.
								if (datastr.Length > 8)
								{
									desc.Number = int.Parse(datastr.Substring(7));
								}
								else
								{
									desc.Number = 0;
								}
							}
							else if (datastr.ToLower() == "squelch")
							{
								desc.DescriptionType = PatternDataTypeE.Squelch;
								desc.Number = -1;
							}
							else if (datastr.ToLower() == "pad")
							{
								desc.DescriptionType = PatternDataTypeE.Pause0;
								desc.Number = 0;
							}
							else if (datastr.ToLower().StartsWith("difn"))
							{
								// difn<n> and difp<n> give the same result as Pause0 and Pause1
								// items of length n.
								desc.DescriptionType = PatternDataTypeE.Pause0;
								if (!int.TryParse(datastr.Substring(4), out var pauseLength))
								{
									throw new Exception("Could not read length of Pause in\"" + datastr + "\".");
								}
								desc.Number = pauseLength;
							}
							else if (datastr.ToLower().StartsWith("difp"))
							{
								desc.DescriptionType = PatternDataTypeE.Pause1;
								if (!int.TryParse(datastr.Substring(4), out var pauseLength))
								{
									throw new Exception("Could not read length of Pause in\"" + datastr + "\".");
								}
								desc.Number = pauseLength;
							}
							else if (datastr.ToLower() == "guardband")
							{
								desc.DescriptionType = PatternDataTypeE.GuardBand;
							}
							else
							{
								throw new Exception("Invalid entry in Block definition: " + datastr);
							}
							dataDesc.Add(desc);
						}
						// The block's TotalLength is the Number of its last item, and the shared
						// list is cleared so the next block starts empty.
						newBlock.Descriptions = dataDesc.ToArray();
						newBlock.TotalLength = dataDesc[dataDesc.Count - 1].Number;
						dataDesc.Clear();
						dataBlocks.Add(newBlock);
					}
					output.Blocks = dataBlocks.ToArray();
				}
				else
				{
					// Entries other than the two section names are skipped.
					if (!(entry.ToLower() == "sequence"))
					{
						continue;
					}
					bool analysePresent = false;
					k++;
					List<string> sequenceStrings = new List<string>();
					while (k < sequences.Length)
					{
						// LoopTo <n> ends the Sequence section. The seven characters "LoopTo " are
						// skipped, n is matched against the start of each entry collected so far,
						// and the index of the first match is stored, so "LoopTo 1" after "1.
						// Data,1" stores 0. Without a LoopTo entry the section runs to the end and
						// LoopTo keeps its default.
						if (sequences[k].StartsWith("LoopTo"))
						{
							if (int.TryParse(sequences[k].Substring(7), out var loopDest))
							{
								int j = 0;
								for (; j < sequenceStrings.Count; j++)
								{
									if (sequenceStrings[j].StartsWith(loopDest.ToString()))
									{
										loopDest = j;
										break;
									}
								}
								if (j >= sequenceStrings.Count)
								{
									throw new Exception("Loop To destination not found in sequence block list");
								}
								output.LoopTo = loopDest;
							}
							else
							{
								throw new FormatException("Could not read loop destination.");
							}
							if (output.LoopTo > sequenceStrings.Count || output.LoopTo < 0)
							{
								throw new FormatException("LoopTo destination out of block list.");
							}
							break;
						}
						if (sequences[k] != "")
						{
							sequenceStrings.Add(sequences[k]);
						}
						k++;
					}
					output.BlockNumber = new int[sequenceStrings.Count];
					output.SegmLoops = new SegmentLoop[sequenceStrings.Count];
					for (int seqIndex = 0; seqIndex < sequenceStrings.Count; seqIndex++)
					{
						string seq = sequenceStrings[seqIndex];
						// Splitting "1. Data, 4" on '.' and ',' gives "1", " Data" and " 4": the
						// block name is the second part and the loop count the third.
						string[] stringSplit = seq.Split('.', ',');
						if (stringSplit.Length < 3)
						{
							throw new FormatException("Sequence block incomplete,[<number>. [A:]<blockName>, <loop counter>;] is needed.");
						}
						string blockName = stringSplit[1].Trim();
						if (blockName.StartsWith("A!"))
						{
							blockName = blockName.Substring(2).Trim();
							analysePresent = true;
						}
						output.BlockNumber[seqIndex] = -1;
						for (int j = 0; j < dataBlocks.Count; j++)
						{
							// Block names are matched ignoring case; an unknown name throws.
							if (blockName.Equals(dataBlocks[j].Name, StringComparison.CurrentCultureIgnoreCase))
							{
								output.BlockNumber[seqIndex] = j;
								break;
							}
						}
						if (output.BlockNumber[seqIndex] == -1)
						{
							throw new FormatException("Sequence block definition not found.");
						}
						// An entry marked A: sets useForAnalyser on its block through the array
						// element, and the flag is reset before the next entry.
						if (analysePresent)
						{
							output.Blocks[output.BlockNumber[seqIndex]].useForAnalyser = true;
						}
						analysePresent = false;
						output.SegmLoops[seqIndex] = new SegmentLoop(long.Parse(stringSplit[2]));
					}
					for (int j = 0; j < sequenceStrings.Count; j++)
					{
						if (output.Blocks[output.BlockNumber[j]].useForAnalyser)
						{
							analysePresent = true;
						}
					}
					// When no listed block is marked for the analyser, the block of the last
					// sequence entry is marked.
					if (!analysePresent)
					{
						int useBlock = output.BlockNumber[output.BlockNumber.Length - 1];
						output.Blocks[useBlock].useForAnalyser = true;
					}
				}
			}
			return output;
		}

		/// <summary>
		/// Reads a sequence file, skips lines that start with '#', and cuts each line at "//"
		/// before joining the lines with newlines. The result is parsed with the file's directory
		/// as the base for relative pattern paths.
		/// </summary>
		public DataSequence ReadSequence(string filename)
		{
			string sequences = "";
			if (File.Exists(filename))
			{
				StreamReader file = new StreamReader(filename);
				while (true)
				{
					string line = file.ReadLine();
					if (line == null)
					{
						break;
					}
					if (!line.StartsWith("#"))
					{
						if (line.Contains("//"))
						{
							line = line.Substring(0, line.IndexOf("//"));
							line = line.TrimEnd(' ');
						}
						sequences = sequences + line + "\n";
					}
				}
				file.Close();
			}
			else if (filename == "Default.seq")
			{
				// A missing Default.seq is replaced by a built-in sequence: one block "Data" of
				// HSStart, UI and Stall, played once and looped back to its first entry.
				sequences = "Blocks:\n";
				sequences += "Data: HSStart,UI,Stall";
				sequences += "\n";
				sequences += "Sequence:";
				sequences += "1. Data,1;";
				sequences += "LoopTo 1;";
			}
			else
			{
				throw new Exception("Sequence File " + filename + " not found.");
			}
			return ParseSequence(sequences, Path.GetDirectoryName(filename));
		}

		/// <summary>
		/// Concatenates the channel arrays in channel order, e.g. {1, 2} and {3} give {1, 2, 3}.
		/// </summary>
		private byte[] ConvertToOneArray(byte[][] channelBytes)
		{
			int total = 0;
			for (int i = 0; i < channelBytes.Length; i++)
			{
				total += channelBytes[i].Length;
			}
			byte[] bytes = new byte[total];
			int ch = 0;
			for (int i = 0; i < channelBytes.GetLength(0); i++)
			{
				for (int j = 0; j < channelBytes[i].Length; j++)
				{
					bytes[ch] = channelBytes[i][j];
					ch++;
				}
			}
			return bytes;
		}

		/// <summary>
		/// Deals bits wordSize at a time to the m_Channels channels in turn and skips every
		/// character other than '0' and '1'. Channels after the first are then padded with '0' to
		/// the first channel's length: wordSize 2, two channels and "110011" give "1111" and
		/// "0000". A wordSize of 0 or less deals one bit at a time.
		/// </summary>
		public string[] DivideBinaryToChannels(int wordSize, string binString)
		{
			List<StringBuilder> binStrings = new List<StringBuilder>();
			for (int c = 0; c < m_Channels; c++)
			{
				binStrings.Add(new StringBuilder((binString.Length + m_Channels - 1) / m_Channels));
			}
			int channel = 0;
			int count = 0;
			if (binString == null)
			{
				throw new Exception("No data found!");
			}
			foreach (char c in binString)
			{
				if (c == '1' || c == '0')
				{
					binStrings[channel].Append(c);
					count++;
					if (count >= wordSize)
					{
						channel++;
						if (channel >= m_Channels)
						{
							channel = 0;
						}
						count = 0;
					}
				}
			}
			for (int i = 1; i < m_Channels; i++)
			{
				while (binStrings[0].Length > binStrings[i].Length)
				{
					binStrings[i].Append('0');
				}
			}
			List<string> output = new List<string>();
			foreach (StringBuilder s in binStrings)
			{
				output.Add(s.ToString());
			}
			return output.ToArray();
		}

		/// <summary>
		/// Converts hex to an unseparated MSB-first bit string, splits it with
		/// DivideBinaryToChannels and packs each channel back into hex without commas. A channel
		/// whose bit count is not a multiple of eight gets its last byte padded with '0' bits.
		/// </summary>
		public string[] DivideHexadecimalToChannels(int wordSize, string hexString)
		{
			string binaryString = ConvertHexToBinary(false, 0, hexString);
			string[] binaryChannels = DivideBinaryToChannels(wordSize, binaryString);
			List<string> output = new List<string>();
			foreach (string s in binaryChannels)
			{
				output.Add(ConvertBinaryToHex(false, s, commaSeparated: false));
			}
			return output.ToArray();
		}

		/// <summary>
		/// Repeats each character factor times, so "10" with factor 3 gives "111000".
		/// </summary>
		public string BinaryBitMultiply(string binString, int factor)
		{
			StringBuilder output = new StringBuilder(binString.Length * factor);
			for (int i = 0; i < binString.Length; i++)
			{
				output.Append(binString[i], factor);
			}
			return output.ToString();
		}

		/// <summary>
		/// Stretches hex data bit by bit: "0F" with factor 2 becomes 0000000011111111, returned as
		/// "00FF".
		/// </summary>
		public string HexadecimalBitMultiply(string hexString, int factor)
		{
			string binString = ConvertHexToBinary(false, 0, hexString);
			return ConvertBinaryToHex(lsb: false, BinaryBitMultiply(binString, factor), commaSeparated: false);
		}

		/// <summary>
		/// Maps '0' to '1' and every other character to '0', so a separator such as ',' in the
		/// input also turns into '0'.
		/// </summary>
		public string InvertData(string p)
		{
			StringBuilder res = new StringBuilder(p.Length);
			for (int index = 0; index < p.Length; index++)
			{
				res.Append(p[index] == '0' ? '1' : '0');
			}
			return res.ToString();
		}
	}
}
