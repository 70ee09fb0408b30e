using TelbeRen.ValiFrame.Base;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Output range of a piece of test equipment. Callers should check requested amplitude, offset
    /// and high/low levels against these bounds before programming them.
    /// </summary>
    public interface IVFLevelLimits
    {
        /// <summary>
        /// lowest output level of the test equipment 
        /// </summary>
        VFValue MinLevel
        {
            // These bounds are exposed as VFValue instead of double so that they can carry
            // information beyond a bare number.
            get;
        }

        /// <summary>
        /// highest output level of the test equipment 
        /// </summary>
        VFValue MaxLevel
        {
            get;
        }
        
        /// <summary>
        /// minimum amplitude of the test equipment
        /// </summary>
        VFValue MinAmplitude
        {
            get;
        }

        /// <summary>
        /// maximum amplitude of the test equipment
        /// </summary>
        VFValue MaxAmplitude
        {
            get;
        }

        /// <summary>
        /// minimum offset of the test equipment 
        /// </summary>
        VFValue MinOffset
        {
            get;
        }

        /// <summary>
        /// maximum offset of the test equipment 
        /// </summary>
        VFValue MaxOffset
        {
            get;
        }

        /// <summary>
        /// minimum HIL of the test equipment  
        /// </summary>
        VFValue MinHIL
        {
            get;
        }

        /// <summary>
        /// maximum HIL of the test equipment  
        /// </summary>
        VFValue MaxHIL
        {
            get;
        }

        /// <summary>
        /// minimum LOL of the test equipment 
        /// </summary>
        VFValue MinLOL
        {
            get;
        }

        /// <summary>
        /// maximum LOL of the test equipment 
        /// </summary>
        VFValue MaxLOL
        {
            get;
        }
    }
}
