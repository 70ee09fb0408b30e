using System;
using System.Collections.Generic;

namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// Allows to set an arbitrary number of legacy type names for one type. This is helpful in
    /// cases where various versions of a library need to be supported.
    /// Example:
    /// [FullyQualifiedLegacyTypeName(
    ///     "TelbeRen.ValiFrame.Tests.Impl	alv.Test.MyVector, MyLibrary, Version=1.0.0.0, "+
    ///     "Culture=neutral, PublicKeyToken=9ad7236653962a70")]
    /// [FullyQualifiedLegacyTypeName(
    ///     "TelbeRen.ValiFrame.Tests.Vector, MyLibrary, Version=2.0.0.0, Culture=neutral, " +
    ///         "PublicKeyToken=null")]
    /// public sealed class MyVector : VFSequence { }
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = true)]
    public sealed class FullyQualifiedLegacyTypeName : Attribute
    {
        /// <summary>
        /// A full type name, kept so that older type names can still be resolved.
        /// </summary>
        string m_Name;

        public FullyQualifiedLegacyTypeName(string name)
        {
            m_Name = name;
        }

        /// <summary>
        /// Returns an empty list, never null, when the type has no such attribute. Inherited
        /// attributes are not included.
        /// </summary>
        public static IList<string> GetAll(Type type)
        {
            var typeNameAttributes = type.GetCustomAttributes(
                typeof(FullyQualifiedLegacyTypeName), false) as FullyQualifiedLegacyTypeName[];

            IList<string> legacyTypeNameStrings = new List<string>();
            if (typeNameAttributes != null)
            {
                foreach (FullyQualifiedLegacyTypeName typeName in typeNameAttributes)
                {
                    legacyTypeNameStrings.Add(typeName.m_Name);
                }
            }

            return legacyTypeNameStrings;
        }
    }
}
