/*
 * Parses command-line arguments into two read-only flags, once, in the constructor, and exposes
 * them through properties. Each argument is compared to "/internal" or "/simCypress" without
 * regard to case. Blank and unrecognised arguments are ignored, and a repeated argument just sets
 * the same flag again.
 */
namespace Keysight.Velmevio.Apps.UsbTypeCIaController
{
    using System;

    /// <summary>
    /// Keeps arguments passed in a console-formats
    /// </summary>
    public class Args
    {
        readonly bool mIsManualModeAllowed;
        readonly bool mIsCypressSim;

        public Args( String[] args )
        {
            foreach ( var arg in args )
            {
                // Trimming lets " /internal " match, and an argument made only of spaces becomes
                // empty and is skipped.
                string trimmedArg = arg.Trim();
                if ( !String.IsNullOrEmpty( trimmedArg ) )
                {
                    if ( trimmedArg.Equals( "/internal", StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        mIsManualModeAllowed = true;
                    }
                    else if ( trimmedArg.Equals( "/simCypress", StringComparison.InvariantCultureIgnoreCase ) )
                    {
                        mIsCypressSim = true;
                    }
                }
            }
        }

        public bool IsManualModeAllowed
        {
            get
            {
                return mIsManualModeAllowed;
            }
        }

        public bool IsCypressSim
        {
            get
            {
                return mIsCypressSim;
            }
        }
    }
}
