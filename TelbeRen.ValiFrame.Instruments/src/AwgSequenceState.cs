namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>   A structure to represent the sequence state of the Awg. </summary>
    public struct AwgSequenceState
    {
        /// <summary>
        /// The entry index has no range check here.
        /// </summary>
        public int ActiveSequenceTableEntry;    /// The sequence table entry that the awg is active for.
        /// The sequence's state.  This is either off, paused or playing.
        public AwgSequenceRunE State;

        /// <summary>   Returns the state of the sequence as a string. </summary>
        /// <returns>   A string that represents the current instruction. </returns>
        public override string ToString()
        {
            // The output is the state name, a colon, and the entry index.
            return State.ToString() + ": " + ActiveSequenceTableEntry;
        }
    }
}
