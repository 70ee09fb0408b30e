using System;

namespace TelbeRen.ValiFrame.Instruments.N7018A
{
    /// <summary>
    /// Operating current limits sent with a consumer PDO; immutable and serializable for remoting.
    /// </summary>
    [Serializable]
    public class TypeCPdoExtension
    {
        private decimal m_MaxOperatingCurrent;
        private decimal m_MinOperatingCurrent;
        private bool    m_AskForMax;

        /// <summary>
        /// Minimum current comes first; askForMax defaults to false, so the minimum is used unless
        /// asked otherwise.
        /// </summary>
        public TypeCPdoExtension( decimal minOperatingCurrent, decimal maxOperatingCurrent, bool askForMax = false )
        {
            m_MaxOperatingCurrent = maxOperatingCurrent;
            m_MinOperatingCurrent = minOperatingCurrent;
            m_AskForMax = askForMax;
        }

        /// <summary>
        /// True if [Max Operating Current] in A is requested.
        /// <para> 
        /// False if [Min Operating Current] from PDO should be used.
        /// </para>
        /// </summary>
        public bool AskForMax
        {
            get { return m_AskForMax; }
        }

        /// <summary>
        /// PDO maximum current in A.
        /// </summary>
        public decimal MaxOperatingCurrent
        {
            get { return m_MaxOperatingCurrent; }
        }
        
        /// <summary>
        /// PDO minimum current in A.
        /// </summary>
        public decimal MinOperatingCurrent
        {
            get { return m_MinOperatingCurrent; }
        }                          
    }
}
