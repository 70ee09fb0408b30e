namespace TelbeRen.ValiFrame.Base.UserInteraction
{
    /// <summary>
    /// Specifies the default option button. Used in ValiFrame's message box.
    /// </summary>
    public enum DefaultOptionE
    {
        #region values

        /// <summary>
        /// The first button.
        /// </summary>
        Button1 = 0x0000,

        /// <summary>
        /// The second button.
        /// </summary>
        Button2 = 0x100,

        /// <summary>
        /// The button3.
        /// </summary>
        Button3 = 0x200
        #endregion
    }
}
