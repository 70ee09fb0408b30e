using System;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>   Wrong instrument exception. This class is made to represent an exception that can occur 
    ///             When the wrong instrument is controlled by a personality
    /// </summary>
    public class WrongInstrumentException:System.Exception
    {
        /// <summary>   Constructor. </summary>
        public WrongInstrumentException(string message):base(message)
        {

        }
    }
}
