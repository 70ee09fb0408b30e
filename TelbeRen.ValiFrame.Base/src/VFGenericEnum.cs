/*
 * Stores an enum value as text together with the name of its enum type. Such a value can be kept
 * and serialized without a concrete enum type, and later matched to one through IsCompatible.
 */
using System;
using System.Runtime.Serialization;

namespace TelbeRen.ValiFrame.Base
{
	[Serializable]
	public class VFGenericEnum : VFParameter<string>
	{
		#region public

		public VFGenericEnum(string name, string enumType, string enumValue)
			: base(name, enumValue)
		{
			EnumType = enumType;
		}

		public VFGenericEnum(VFGenericEnum genEnum)
			: base(genEnum.Name, genEnum.Value, genEnum.Default, genEnum.Description)
		{
			EnumType = genEnum.EnumType;
		}

		public string EnumType
		{
			get
			{
				return m_EnumType;
			}
			set
			{
				m_EnumType = value;
			}
		}

		public override void CopyTo(VFObject obj)
		{
			base.CopyTo(obj);
			((VFString)obj).Value = Value;
		}

		#endregion

		#region protected

		protected override string ToString(string value)
		{
			return EnumType + " " + value;
		}

		public override bool FromString(string str)
		{
			// "MyNs.Mode Fast Start" gives EnumType "MyNs.Mode" and Value "Fast Start". With a
			// single token, only EnumType changes and Value is kept; the method reports success in
			// every case.
			string[] strArray = str.Split(new char[] { ' ' });

			if (strArray.Length > 0)
			{
				EnumType = strArray[0];
			}

			if (strArray.Length > 1)
			{
				Value = str.Remove(0, EnumType.Length + 1);
			}

			return true;
		}

		#endregion

		#region Serializing

		// Constructor
		protected VFGenericEnum(SerializationInfo info, StreamingContext context)
			: base(info.GetString("Name"), info.GetString("Value"))
		{
			this.EnumType = info.GetString("EnumType");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// These keys match the ones read by the serialization constructor.
			info.AddValue("Name", Name);
			info.AddValue("EnumType", EnumType);
			info.AddValue("Value", Value);
		}

		#endregion

		#region private

		private string m_EnumType = "";

		#endregion

		public bool IsCompatible(IVFEnumValue target)
		{
			// Compatible when EnumType equals the target's runtime type name, or otherwise when it
			// matches a legacy name of the contained enum type.
			return this.EnumType == target.GetType().ToString() || MatchesLegacyType(target);
		}

		private bool MatchesLegacyType(IVFEnumValue target)
		{
			var legacyNames = FullyQualifiedLegacyTypeName.GetAll(target.ContainedEnumType);

			var s = this.EnumType.ToString();

			// EnumType must split into exactly two pieces on brackets; for example, "Outer[Inner]"
			// gives "Outer" and "Inner". Only the second piece is compared with the legacy names.
			var types = s.Split(new[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
			if (types.Length != 2)
			{
				return false;
			}
			var typeName = types[1];

			foreach (var legacyName in legacyNames)
			{
				if (legacyName == typeName)
				{
					return true;
				}
			}

			return false;
		}
	}
}
