/*
 * Holds content prefixed with the header from VFVisaInstrument.CreateIEEEBlockHeader so it can be
 * passed as a SCPI parameter. Sending works through ToScpiString, while reading a block back
 * throws NotSupportedException.
 */
namespace TelbeRen.ValiFrame.Instruments
{
    using System;

    public struct IeeeBlock : IScpiValue<IeeeBlock>
    {
        public string Block { get; private set; }

        public IeeeBlock(string content)
        {
            var header = VFVisaInstrument.CreateIEEEBlockHeader(content);
            Block = $"{header}{content}";
        }

        /// <summary>
        /// Returns the argument's Block, not this instance's; a default-constructed struct has a
        /// null Block.
        /// </summary>
        public string ToScpiString(IeeeBlock value)
        {
            return value.Block;
        }

        public IeeeBlock FromInstrument(VFVisaInstrument instrument, string query)
        {
            throw new NotSupportedException();
        }
    }
}
