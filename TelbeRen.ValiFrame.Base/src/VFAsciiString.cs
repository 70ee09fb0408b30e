using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base {
	/// <summary>
	/// Holds one byte per char. Every operation builds a new instance and leaves this one
	/// unchanged.
	/// </summary>
	[Serializable]
	public sealed class VFAsciiString {
		private readonly byte[] m_Data;

		/// <summary>
		/// Initializes a new instance of the AsciiString class using the
		/// specified string.
		/// </summary>
		/// <param name="text">Original text string.</param>
		public VFAsciiString(string text) {
			// Encoding.ASCII turns each char above 127 into '?', and a null text throws
			// ArgumentNullException.
			m_Data = System.Text.Encoding.ASCII.GetBytes(text);
		}

		/// <summary>
		/// Initializes a new instance of the AsciiString class using the
		/// specified char.
		/// </summary>
		/// <param name="character">Char used to initialize AsciiString.</param>
		public VFAsciiString(char character) {
			// The char goes through the string constructor, so a non-ASCII char is stored as '?'.
			VFAsciiString ascii = new VFAsciiString(character.ToString());
			m_Data = ascii.m_Data;
		}

		/// <summary>
		/// Initializes a new instance of the AsciiString class using the specified char
		/// repeated the specified number of times.
		/// </summary>
		/// <param name="repeatCount">Number of times to repeat char.</param>
		/// <param name="character">Char used to initialize AsciiString.</param>
		public VFAsciiString(char character, int repeatCount) {
			if(repeatCount < 1)
				throw new ArgumentOutOfRangeException("Invalid repeatCount!");

			// Reuses the repeat constructor, so 'a' with a count of 3 gives "aaa".
			VFAsciiString ascii = new VFAsciiString(new VFAsciiString(character.ToString()), repeatCount);
			m_Data = ascii.m_Data;
		}

		/// <summary>
		/// Initializes a new instance of the AsciiString class using the
		/// specified AsciiString repeated the specified number of times.
		/// For example, if <paramref name="value"/> was "Hi" and
		/// <paramref name="repeatCount"/> was 2, then the resulting
		/// AsciiString would equal "HiHi".
		/// </summary>
		/// <param name="repeatCount">Number of times to repeat AsciiString.</param>
		/// <param name="value">Original AsciiString used to create new AsciiString.</param>
		public VFAsciiString(VFAsciiString value, int repeatCount) {
			if(repeatCount < 1)
				throw new ArgumentOutOfRangeException("Invalid repeatCount!");

			if(Object.ReferenceEquals(value, null))
				throw new ArgumentNullException("value");

			// With "Hi" and a count of 2 this is 4 bytes. Byte i copies source byte i % 2, which
			// gives "HiHi". An empty value gives an empty result.
			int stringSize = repeatCount * value.m_Data.Length;
			m_Data = new byte[stringSize];
			for(int i = 0; i < stringSize; i++) {
				m_Data[i] = value.m_Data[i % value.m_Data.Length];
            }
        }

		/// <summary>
		/// It is advantageous to specify the capacity of the AsciiString if the
		/// string will be built up from smaller parts. By specifying the capacity
		/// equal to or greater than the final length of the string all intermediate allocations are
		/// avoided.
		/// The capacity is similar to the StringBuilder capacity.
		/// </summary>
		/// <param name="capacity">The desired capacity.</param>
		public VFAsciiString(int capacity) {
			if(capacity < 1)
				throw new ArgumentOutOfRangeException("The capacity cannot be less than 1!");

			// The new array is zero-filled, and Length reports the full capacity, so each byte
			// reads as a NUL char until it is replaced.
			m_Data = new byte[capacity];
		}

		/// <summary>
		/// Takes the array as it is, without copying it. Every caller passes an array it has just
		/// allocated and never touches again.
		/// </summary>
		private VFAsciiString(byte[] data) {
			m_Data = data;
		}

		/// <summary>
		/// Retrieves a substring from the string. The substring starts at the position
		/// specified by <paramref name="startIndex"/> parameter and has a length specified by the 
		/// <paramref name="length"/> parameter.
		/// </summary>
		/// <param name="startIndex">The starting position of the substring.</param>
		/// <param name="length">The chars to copy from this AsciiString object.</param>
		/// <returns>A AsciiString that is equivalent to the substring of length 
		/// <paramref name="length"/> that begins at <paramref name="startIndex"/> in this AsciiString
		/// object, or <see cref="AsciiString.Empty"/> if <paramref name="length"/> is zero or
		/// <paramref name="startIndex"/> = length of original string</returns>
		/// <exception cref="ArgumentOutOfRangeException">When startIndex is grater then the length of the string, or 
		/// startIndex + length are grater then the length of the string.</exception>
		public VFAsciiString Substring(int startIndex, int length) {
			if(startIndex < 0 || startIndex > m_Data.Length)
				throw new ArgumentOutOfRangeException("startIndex");

			// A 5-byte string with startIndex 3 and length 2 passes, since 3 + 2 = 5. startIndex
			// equal to Length with length 0 gives an empty result.
			if(startIndex + length > m_Data.Length)
				throw new ArgumentOutOfRangeException("length");

			byte[] data = new byte[length];
			System.Buffer.BlockCopy(m_Data, startIndex, data, 0, length);
			return new VFAsciiString(data);
		}

		/// <summary>
		/// Replaces all instances of AsciiString defined in <paramref name="searchFor"/>
		/// with AsciiString defined in <paramref name="replaceWith"/>
		/// </summary>
		/// <param name="searchFor">AsciiString that will be replaced.</param>
		/// <param name="replaceWith">AsciiString that will replace all matching content from <paramref name="searchFor"/></param>
		/// <returns>A AsciiString that results from the replace operation.</returns>
		/// <exception cref="ArgumentNullException">If <paramref name="searchFor"/> or <paramref name="replaceWith"/> are <see langword="null" />.</exception>
		/// <exception cref="ArgumentOutOfRangeException">If <paramref name="searchFor"/> or <paramref name="replaceWith"/> contain non Ascii characters.</exception>
		public VFAsciiString Replace(string searchFor, string replaceWith) {
			// The check comes before conversion because the encoder would silently turn non-ASCII
			// chars into '?'. That could then match '?' bytes that are really in the text.
			if(!StringContainsOnlyAsciiCharacters(searchFor))
				throw new ArgumentOutOfRangeException("searchFor contains non Ascii characters");

			if(!StringContainsOnlyAsciiCharacters(replaceWith))
				throw new ArgumentOutOfRangeException("replaceWith contains non Ascii characters");
			return Replace(new VFAsciiString(searchFor), new VFAsciiString(replaceWith));
		}

		/// <summary>
		/// Gets the number of bytes that form the content of an instance of the AsciiString class.
		/// </summary>
		public int Length {
			get
				{ return m_Data.Length; }
		}

		/// <summary>
		/// A read-only indexed property. Can be used to retrieve the char from the specified <paramref name="position"/>
		/// in the ASCII string.
		/// </summary>
		/// <param name="position">Character position.</param>
		/// <returns>Character on the specified position.</returns>
		public char this[int position] {
			get
				{ return (char)m_Data[position]; }
		}


		#region Conversion Methods

		/// <summary>
		/// Converts the text value of this instance to a <see cref="string">String</see>.
		/// </summary>
		/// <returns>A <see cref="string">String</see> object that contains the text defined in this instance.</returns>
		public override string ToString() {
			return System.Text.Encoding.ASCII.GetString(m_Data);
		}

		/// <summary>
		/// Gets the resulting content data of this AsciiString object.
		/// </summary>
		/// <returns>A byte array with the content of the AsciiString object.</returns>
		public byte[] ToArray() {
			// Returns the internal array itself, not a copy, so writing to it changes this
			// instance.
			return m_Data;
		}
		#endregion

		#region Operators

        /// <summary>
        /// The + operator concatenates two AsciiString objects.
        /// </summary>
        /// <param name="left">The first (left) AsciiString object to concatenate.</param>
        /// <param name="right">The second (right) AsciiString object to concatenate.</param>
        /// <returns>A new AsciiString object that contains the contents of the left AsciiString
        /// object followed by the contents of the right AsciiString object.</returns>
        public static VFAsciiString operator +(VFAsciiString left, VFAsciiString right) {
			return ConcatData(left, right);
        }

        /// <summary>
        /// The + operator concatenates an AsciiString and a regular String object.
        /// </summary>
        /// <param name="left">The first (left) AsciiString object to concatenate.</param>
        /// <param name="right">The second (right) String object to concatenate.</param>
        /// <returns>A new AsciiString object that contains the contents of the left AsciiString
        /// object followed by the contents of the right String object.</returns>
        public static VFAsciiString operator +(VFAsciiString left, string right) {
			// This is checked for the same reason as in Replace(string, string): a silent '?'
			// would be appended in place of the char.
			if(!StringContainsOnlyAsciiCharacters(right))
				throw new ArgumentOutOfRangeException("String to add contains non Ascii characters");
			return ConcatData(left, new VFAsciiString(right));
        }

        /// <summary>
        /// Makes a deep copy of the AsciiString object.
        /// </summary>
        /// <param name="value">The AsciiString object to copy.</param>
        /// <returns>A new AsciiString object that is a deep copy of the original 
        /// AsciiString object.</returns>
        public static VFAsciiString Copy(VFAsciiString value) {
			// Allocates a fresh array, so the copy shares no storage with value.
			byte[] data = new byte[value.m_Data.Length];
			Buffer.BlockCopy(value.m_Data, 0, data, 0, value.m_Data.Length);
			return new VFAsciiString(data);
        }

        private static VFAsciiString ConcatData(VFAsciiString left, VFAsciiString right) {
			// "ab" + "cde" gives 5 bytes, and the right part is written starting at offset 2.
			byte[] data = new byte[left.Length + right.Length];
			Buffer.BlockCopy(left.m_Data, 0, data, 0, left.Length);
			Buffer.BlockCopy(right.m_Data, 0, data, left.Length, right.Length);
			return new VFAsciiString(data);
        }

        /// <summary>
        /// The == operator determines whether the left AsciiString object and the right 
        /// AsciiString object have the same value.
        /// </summary>
        /// <param name="left">An AsciiString object on the left of the equals sign.</param>
        /// <param name="right">An AsciiString object on the right of the equals sign.</param>
        /// <returns><see langword="true" /> if the left and right objects have the 
        /// same value; <see langword="false" /> otherwise.</returns>
        public static bool operator ==(VFAsciiString left, VFAsciiString right) {
			// Two nulls are equal and a single null is unequal. Only after both checks are the
			// bytes compared.
			if(Object.ReferenceEquals(left, null) && Object.ReferenceEquals(right, null))
				return true;

			if(Object.ReferenceEquals(left, null) || Object.ReferenceEquals(right, null))
				return false;

			return CompareData(left.m_Data, right.m_Data);
		}

        /// <summary>
        /// The == operator determines whether the left AsciiString object and the right 
        /// String object have the same value.
        /// </summary>
        /// <param name="left">An AsciiString object on the left of the equals sign.</param>
        /// <param name="right">An String object on the right of the equals sign.</param>
        /// <returns><see langword="true" /> if the left and right objects have the 
        /// same value; <see langword="false" /> otherwise.</returns>
        public static bool operator ==(VFAsciiString left, string right) {
			if(Object.ReferenceEquals(left, null))
				return Object.ReferenceEquals(right, null);

			// Each byte is compared with the UTF-16 code of the matching char. A non-ASCII char is
			// above 255 or above 127, so it never equals a stored ASCII byte.
			return CompareData(left.m_Data, right);
        }

        /// <summary>
        /// Determines whether the value of this AsciiString instance 
        /// is equal to the value of the specified object.
        /// </summary>
        /// <param name="obj">The object to compare to this AsciiString object.
        /// The value can be AsciiString or it can be a string object converted into AsciiString.</param>
        /// <returns><see langword="true" /> if the value of this AsciiString instance is equal to the 
        /// value of the <paramref name="obj" /> parameter; otherwise, <see langword="false" />.</returns>
        public override bool Equals(object obj) {
			if(obj == null)
				return false;

			// An AsciiString is compared byte for byte. Any other object falls through to a text
			// comparison with ToString().
			VFAsciiString ascii = obj as VFAsciiString;
			if (Object.ReferenceEquals(ascii, null)) {
				string str = obj as string;
				if (obj == null)
					return false;

				// For an object that is not a string, str is null, and the non-null ToString()
				// result makes this false.
				return(ToString() == str);
			}
			
			return CompareData(m_Data, ascii.m_Data);
		}

        /// <summary>
        /// Determines whether the value of this AsciiString instance 
        /// is equal to the value of the specified AsciiString object.
        /// </summary>
        /// <param name="obj">An AsciiString object to compare to this AsciiString object.</param>
        /// <returns><see langword="true" /> if the value of this AsciiString instance is equal to the 
        /// value of the <paramref name="obj" /> parameter; otherwise, <see langword="false" />.</returns>
        /// <remarks>For a more general overload that allows comparison with other types of object, see Equals.</remarks>
        public bool Equals(VFAsciiString obj) {
			if(Object.ReferenceEquals(obj, null))
				return false;
			return CompareData(m_Data, obj.m_Data);
		}

		private static bool CompareData(byte[] left, byte[] right) {
			// The same array, or two nulls, is equal without a scan. The length check comes before
			// the loop so that the loop index stays inside both arrays.
			if(Object.ReferenceEquals(left, right))
				return true;

			if(Object.ReferenceEquals(left, null) || Object.ReferenceEquals(right, null))
				return false;

			if(left.Length != right.Length)
				return false;

			for(int i = 0; i < left.Length; i++) {
				if(left[i] != right[i])
					return false;
            }

            return true;
		}

		private static bool CompareData(byte[] left, string right) {
			if(Object.ReferenceEquals(left, null) || Object.ReferenceEquals(right, null))
				return false;

			// Byte count and char count can be compared directly because each char is stored as
			// one byte.
			if(left.Length != right.Length)
				return false;

			for(int i = 0; i < left.Length; i++) {
				if(left[i] != right[i])
					return false;
			}

			return true;
		}

		/// <summary>
		/// The != operator determines whether the left AsciiString object and the right 
        /// AsciiString object have different values.
        /// </summary>
        /// <param name="left">An AsciiString object on the left of the not-equals sign.</param>
        /// <param name="right">An AsciiString object on the right of the not-equals sign.</param>
        /// <returns><see langword="true" /> if the left and right objects have differenct values; 
        /// <see langword="false" /> otherwise.</returns>
        /// <remarks>If A != B, then ( A != B ) => true (this is required by the language).</remarks>
        public static bool operator !=(VFAsciiString left, VFAsciiString right) {
			return !(left == right);
		}

		/// <summary>
		/// The != operator determines whether the left AsciiString object and the right 
        /// String object have different values.
        /// </summary>
        /// <param name="left">An AsciiString object on the left of the not-equals sign.</param>
        /// <param name="right">An String object on the right of the not-equals sign.</param>
        /// <returns><see langword="true" /> if the left and right objects have differenct values;
        /// <see langword="false" /> otherwise.</returns>
		public static bool operator !=(VFAsciiString left, string right) {
			return !(left == right);
		}

		/// <summary>
		/// Returns the hash code for this AsciiString.
		/// </summary>
		/// <returns>Hash code.</returns>
		public override int GetHashCode() {
			// The hash comes from the decoded text, so equal bytes always give equal hashes. The
			// hash also matches the hash of the equal .NET string.
			return ToString().GetHashCode();
		}

		private static bool StringContainsOnlyAsciiCharacters(string input) {
			for(int j = 0; j < input.Length; j++) {
				// Only codes 0 to 127 pass, and 127 itself is accepted.
				if(input[j] > 127)
					return false;
			}

			return true;
		}
		#endregion


		#region Common String Method Equivalents

		/// <summary>
		/// Indicates whether the specified AsciiString is <see langword="null" /> 
        /// or an empty AsciiString.
        /// </summary>
		/// <param name="obj">The object to test.</param>
		/// <returns><see langword="true" /> if the <paramref name="obj" /> parameter is <see langword="null" />, or 
		/// if <paramref name="obj" />.<see cref="AsciiString.Length" /> is equal to 0; otherwise, <see langword="false" />.</returns>
		public static bool IsNullOrEmpty(VFAsciiString obj) {
			return(Object.ReferenceEquals(obj, null) || (obj.Length == 0));
		}

		#region Contains ...
		/// <summary>
		/// Returns a Boolean value indicating whether the specified String object
        /// occurs within this AsciiString object.
        /// </summary>
        /// <param name="str">The 0-8 bit ACSII string to seek.</param>
        /// <returns><see langword="true" /> if the <paramref name="str" /> parameter occurs within
        /// this AsciiString, or if str is the empty AsciiString (""); otherwise, <see langword="false" />.</returns>
        public bool Contains(string str) {
			if(str == null)
				throw new ArgumentNullException("str");

			// An empty str makes IndexOf return 0, so Contains is true.
			return(IndexOf(new VFAsciiString(str)) >= 0);
		}

		/// <summary>
		/// Returns a Boolean value indicating whether the specified AsciiString object
        /// occurs within this AsciiString object.
        /// </summary>
        /// <param name="str">The AsciiString to seek.</param>
        /// <returns><see langword="true" /> if the <paramref name="str" /> parameter occurs within
        /// this AsciiString, or if str is the empty AsciiString (""); otherwise, <see langword="false" />.</returns>
        public bool Contains(VFAsciiString str) {
			if(Object.ReferenceEquals(str, null))
				throw new ArgumentNullException("str");

			return(IndexOf(str) >= 0);
		}
		#endregion

		#region IndexOf ...
		/// <summary>
		/// Reports the index of the first occurrence of the specified AsciiString in this instance.
        /// </summary>
        /// <param name="str">An string to seek.</param>
        /// <returns>The index position of the <paramref name="str" /> parameter if that string is found,
        /// or -1 if it is not. If <paramref name="str" /> is String.Empty, the return value is 0. </returns>
        public int IndexOf(VFAsciiString str) {
			return(IndexOf(str, 0));
		}

		/// <summary>
		/// Reports the index of the first occurrence of the specified AsciiString in this instance.  The search starts at a specified character position.
        /// </summary>
        /// <param name="str">The AsciiString to seek.</param>
        /// <param name="startIndex">The search starting position.</param>
        /// <returns>The index position of the <paramref name="str" /> parameter if that string is
        /// found, or -1 if it is not. If <paramref name="str" /> is AsciiString.Empty, the return
        /// value is 0.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">When startIndex exceeds the length of the string.</exception>
        public int IndexOf(VFAsciiString str, int startIndex) {
			if(Object.ReferenceEquals(str, null))
				throw new ArgumentNullException("str");

			if(startIndex < 0 || startIndex > m_Data.Length)
				throw new ArgumentOutOfRangeException("startIndex");

			// An empty search value returns 0 whatever startIndex is.
			if(str.Length == 0)
				return 0;

			int equalsCounter = 0;
			for(int i = startIndex; i < m_Data.Length; i++) {
				// Check if we exceed limits
				if(i + (str.m_Data.Length - equalsCounter) > m_Data.Length)
					return -1;

				// Check if set does contain anything ...
				byte value = m_Data[i];
				byte valueToCompare = str.m_Data[equalsCounter];
				if(value == valueToCompare)
					equalsCounter++;
				else {
					// On a mismatch, i moves back by the bytes already matched, and the loop's i++
					// restarts one past the previous attempt. In "aaab", searching "aab" fails at
					// i = 2, moves back to 0, resumes at 1, and finds the match at 1.
					i -= equalsCounter;
					equalsCounter = 0;
				}

				if(equalsCounter == str.m_Data.Length)
					return i - equalsCounter + 1;
            }

            return -1;
		}

		#endregion

		#region Remove
		/// <summary>
		/// Deletes all the chars in this AsciiString starting from the specified position to the end.
        /// </summary>
        /// <param name="startIndex">The zero-based position in this instance where removal begins.</param>
        /// <returns>A new AsciiString without the removed chars.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If <paramref name="startIndex" /> is less than zero or greater than the length of this AsciiString.</exception>
        public VFAsciiString Remove(int startIndex) {
			// The count is everything after startIndex. The range checks are left to the
			// two-argument overload.
			return(Remove(startIndex, m_Data.Length - startIndex));
		}

		/// <summary>
		/// Deletes the specified range of chars from this instance.
        /// </summary>
        /// <param name="startIndex">The zero-based position in this instance where removal begins.</param>
        /// <param name="count">The number of chars to delete.</param>
        /// <returns>A new AsciiString without the removed chars.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If <paramref name="startIndex" /> or <paramref name="count" /> is less then zero.
        /// <paramref name="startIndex" /> is greater then the length of the AsciiString or <paramref name="count" /> is greter then (<paramref name="startIndex" /> - Lenght of AsciiString).</exception>
        public VFAsciiString Remove(int startIndex, int count) {

			if (startIndex < 0 || startIndex > m_Data.Length)
				throw new ArgumentOutOfRangeException("startIndex");

			if(count < 0 || startIndex + count > m_Data.Length)
				throw new ArgumentOutOfRangeException("count");

			// Removing 2 bytes at 1 from "abcdef" gives 4 bytes. "a" is copied first, then "def"
			// from offset 3 is copied to offset 1, giving "adef".
			byte[] data = new byte[m_Data.Length - count];
			Buffer.BlockCopy(m_Data, 0, data, 0, startIndex);
			Buffer.BlockCopy(m_Data, startIndex + count, data, startIndex, m_Data.Length - count - startIndex);

			return new VFAsciiString(data);
		}
		#endregion

		#region Insert
		/// <summary>
		///  Returns a new AsciiString in which a specified AsciiString is inserted at a specified index position in this instance.
        /// </summary>
        /// <param name="str">The AsciiString to insert.</param>
        /// <param name="index">The location in this instance at which <paramref name="str" /> should be inserted.</param>
        /// <returns>A new AsciiString that is equivalent to this instance, but with <paramref name="str" /> inserted at position <paramref name="index" />.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If <paramref name="index" /> is less then zero or grater then the length of the AsciiString.</exception>
        /// <exception cref="ArgumentNullException">If <paramref name="str" /> is <see langword="null" />.</exception>
        public VFAsciiString Insert(VFAsciiString str, int index) {
			if(Object.ReferenceEquals(str, null))
				throw new ArgumentNullException("value");

			if(index < 0 || index > m_Data.Length)
				throw new ArgumentOutOfRangeException("index");

			// Inserting "XY" at 1 into "abc" gives 5 bytes: "a", then "XY" at 1, then "bc" at 3,
			// which is "aXYbc".
			int size = m_Data.Length + str.Length;

			byte[] data = new byte[size];
			Buffer.BlockCopy(m_Data, 0, data, 0, index);
			Buffer.BlockCopy(str.m_Data, 0, data, index, str.m_Data.Length);
			Buffer.BlockCopy(m_Data, index, data, index + str.m_Data.Length, m_Data.Length - index);

			return new VFAsciiString(data);
		}
		#endregion

		#region Replace
		/// <summary>
		/// Replaces all chars starting from a specified position in the current string. Returns a new
		/// AsciiString. Preserves the size of the current AsciiString.
        /// </summary>
        /// <param name="startIndex">The zero-based position in this instance where replacement begins.</param>
        /// <param name="newContent">The AsciiString that replaces the old content</param>
        /// <returns>A new AsciiString that is equivalent to this instance, but with the chars from <paramref name="startIndex" /> replaced
        /// with the content from <paramref name="newContent" />.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If the <paramref name="startIndex" /> or length of the <paramref name="newContent" /> are greater
        /// then the length of the AsciiString. Also if <paramref name="startIndex" /> is less then 0 or length of <paramref name="newContent" /> is less then 0</exception>
        /// <exception cref="ArgumentNullException"><paramref name="newContent" /> is <see langword="null" />.</exception>
        public VFAsciiString Replace(int startIndex, VFAsciiString newContent) {
			if(Object.ReferenceEquals(newContent, null))
				throw new ArgumentNullException("newContent");

			if(startIndex < 0 || startIndex > m_Data.Length)
				throw new ArgumentOutOfRangeException("startIndex");

			if(newContent.Length < 0 || startIndex + newContent.Length > m_Data.Length)
				throw new ArgumentOutOfRangeException("count");

			// The whole string is copied, then overwritten in place, so the length never changes.
			// "abcdef" with "XY" at 2 gives "abXYef".
			byte[] data = new byte[m_Data.Length];

			Buffer.BlockCopy(m_Data, 0, data, 0, m_Data.Length);
			Buffer.BlockCopy(newContent.m_Data, 0, data, startIndex, newContent.m_Data.Length);

			return new VFAsciiString(data);
		}

		/// <summary>
		/// Returns a new AsciiString in which all occurrences of a specified AsciiString in the current instance 
		/// are replaced with another specified AsciiString.
        /// </summary>
        /// <param name="searchFor">AsciiString to be replaced.</param>
        /// <param name="replaceWith">AsciiString to replace all occurrences of <paramref name="searchFor" />.</param>
        /// <returns>A new AsciiString equivalent to the current instance but with all instances of <paramref name="searchFor" /> replaced with <paramref name="replaceWith" />.
        /// <br/>If <paramref name="searchFor" /> is not found in the current instance, the method returns the current instance unchanged.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="searchFor" /> or <paramref name="replaceWith" /> are <see langword="null" />.</exception>
        public VFAsciiString Replace(VFAsciiString searchFor, VFAsciiString replaceWith) {
			if(Object.ReferenceEquals(searchFor, null))
				throw new ArgumentNullException("searchFor");

			// An empty value has to be rejected: IndexOf returns 0 for it and the index would
			// never advance, so the search loop would not end.
			if (searchFor.Length == 0)
				throw new ArgumentNullException("searchFor cannot be emtpy");

			if(Object.ReferenceEquals(replaceWith, null))
				throw new ArgumentNullException("replaceWith");

			IList<int> indexes = new List<int>();

		    int index = 0;
		    do {
			    index = IndexOf(searchFor, index);
				if(index >= 0) {
					indexes.Add(index);
					// The search resumes after each match, so matches never overlap. "aaaa"
					// searched for "aa" gives indexes 0 and 2.
					index += searchFor.m_Data.Length;
				}
		    } while(index >= 0 && index + searchFor.Length <= m_Data.Length);

			if(indexes.Count == 0)
				return this;

			// A 10-byte string with 2 matches of 3 bytes replaced by 1 byte needs 10 - 6 + 2 = 6
			// bytes.
			byte[] data = new byte[m_Data.Length - (searchFor.m_Data.Length * indexes.Count) + (replaceWith.m_Data.Length * indexes.Count)];

			int startindex = 0;
			int pos = 0;
			foreach(int i in indexes) {
				// The gap between the end of the previous match and this match is copied, and then
				// the replacement.
				Buffer.BlockCopy(m_Data, startindex, data, pos, i - startindex);
				pos = pos + i - startindex;

				startindex = i + searchFor.m_Data.Length;

				Buffer.BlockCopy(replaceWith.m_Data, 0, data, pos, replaceWith.m_Data.Length);
				pos = pos + replaceWith.m_Data.Length;
			}

			// The bytes after the last match are appended unchanged.
			Buffer.BlockCopy(m_Data, startindex, data, pos, m_Data.Length - startindex);

			return new VFAsciiString(data);
		}

		#endregion
		#endregion

		#region Concat ...
		/// <summary>
		/// Concatenates the members of a constructed IEnumerable collection of type AsciiString.
        /// </summary>
        /// <param name="values">A collection object that implements IEnumerable whose members will be concatenated.</param>
        /// <returns>The concatenated AsciiStrings of <paramref name="values" />.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="values" /> is <see langword="null" />.</exception>
        public static VFAsciiString Concat(IEnumerable<VFAsciiString> values) {

			if(values == null)
				throw new ArgumentNullException("values");

			// values is enumerated twice, first to get the size and then to copy. A sequence must
			// yield the same items both times. Null elements are skipped, and an empty sequence
			// gives an empty string.
			int size = 0;
			foreach(VFAsciiString str in values) {
				if(!Object.ReferenceEquals(str, null))
					size += str.m_Data.Length;
			}

			byte[] data = new byte[size];
			int count = 0;
			foreach(VFAsciiString str in values) {
				if(!Object.ReferenceEquals(str, null)) {
					Buffer.BlockCopy(str.m_Data, 0, data, count, str.m_Data.Length);
					count += str.m_Data.Length;
				}
			}
			return new VFAsciiString(data);
		}
		#endregion
	}
}
