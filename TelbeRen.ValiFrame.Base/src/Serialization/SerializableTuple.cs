/*
 * Holds a mutable pair of values with public settable items. The parameterless constructor is
 * private, so only the class itself or reflection can use it.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TelbeRen.ValiFrame.Base.Serialization
{
    [Serializable]
    public class SerializableTuple<T1, T2>
    {
        public SerializableTuple(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        private SerializableTuple()
        {
        }

        public T1 Item1 { get; set; }
        public T2 Item2 { get; set; }
    }
}
