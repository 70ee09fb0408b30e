#pragma warning disable 1591

namespace SAS3RxCalibration {
    
    
    /// <summary>
    /// The SAS3RxCal class provides a CLS compliant, MWArray interface to the M-functions contained in
    /// the files:
    /// <newpara></newpara>
    /// R:/MATLAB/rxcal/private/RxCal.m
    /// </summary>
    /// <remarks>
    /// @Version 0.0.0
    /// </remarks>
    public class SAS3RxCal : System.IDisposable
    {
        /// <summary>
        /// Runs once per AppDomain, before the first use of the type. If it throws, every later use
        /// of SAS3RxCal fails with a TypeInitializationException, and there is no retry.
        /// </summary>
        static SAS3RxCal()
        {
            // The MATLAB Runtime application must already be initialized when this type is first
            // touched. Otherwise no runtime instance is ever created.
            if (MathWorks.MATLAB.NET.Utility.MWMCR.MCRAppInitialized)
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                
                string ctfFilePath = assembly.Location;
                
                // The platform's separator (a backslash on Windows, a slash under Mono on Linux),
                // so the Remove below finds the directory on both.
                int lastDelimiter = ctfFilePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                
				// Keeps the directory and drops the file name, for example
				// "C:\bin\SAS3RxCalibration.dll" becomes "C:\bin".
				ctfFilePath = ctfFilePath.Remove(lastDelimiter, (ctfFilePath.Length - lastDelimiter));
                
                string ctfFileName = "SAS3RxCalibration.ctf";

                // Stays null when no resource name matches.
                System.IO.Stream embeddedCtfStream = null;
                
                string[] resourceStrings = assembly.GetManifestResourceNames();
                
                foreach (string name in resourceStrings)
                {
                    // Substring match, because manifest resource names carry a namespace prefix
                    // before the file name. The first matching name wins, so a second resource
                    // containing the same name is never read.
                    if (name.Contains(ctfFileName))
                    {
                        embeddedCtfStream = assembly.GetManifestResourceStream(name);
                        break;
                    }
                }
                // One runtime instance is created here and shared by every SAS3RxCal object. The
                // directory and the archive stream are its inputs. The stream is not closed here.
                // If no archive resource was found, it is passed as null.
                mcr = new MathWorks.MATLAB.NET.Utility.MWMCR("", ctfFilePath, embeddedCtfStream, true);
            }
            else
            {
                // Thrown from the static constructor, so callers see it wrapped in a
                // TypeInitializationException.
                throw new System.ApplicationException("MWArray assembly could not be initialized");
            }
        }
        
        
        /// <summary>
        /// Holds no per-instance state. Every call goes through the shared static runtime.
        /// </summary>
        public SAS3RxCal()
        {
        }
        
        
        ~SAS3RxCal()
        {
            // Passes false because the finalizer runs on the finalizer thread after managed
            // references may already be collected.
            this.Dispose(false);
        }
        
        
        /// <summary>
        /// Frees the native resources associated with this object
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Dispose(false) would have nothing more to do, so the finalizer is skipped.
            System.GC.SuppressFinalize(this);
        }
        
        
        /// <summary>
        /// Internal dispose function
        /// </summary>
        /// <param name="disposing">whether or not disposing is taking place</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the flag changes. The shared static runtime is left in place for other
            // instances.
            if (!this.disposed)
            {
                // Once set, it is never reset, so repeated calls do nothing further.
                this.disposed = true;
            }
        }
        
        
        /// <summary>
        /// Provides a single output, 0-input MWArrayinterface to the RxCal M-function.
        /// </summary>
        public void RxCal()
        {
            // Requests zero outputs, so any values RxCal returns are discarded.
            mcr.EvaluateFunction(0, "RxCal");
        }
        
        
        /// <summary>
        /// Provides a single output, 1-input MWArrayinterface to the RxCal M-function.
        /// </summary>
        /// <param name="inputFile">Input argument #1</param>
        public void RxCal(MathWorks.MATLAB.NET.Arrays.MWArray inputFile)
        {
            mcr.EvaluateFunction(0, "RxCal", inputFile);
        }
        
        
        /// <summary>
        /// Provides a single output, 2-input MWArrayinterface to the RxCal M-function.
        /// </summary>
        /// <param name="inputFile">Input argument #1</param>
        /// <param name="overSampleRatio">Input argument #2</param>
        public void RxCal(MathWorks.MATLAB.NET.Arrays.MWArray inputFile, MathWorks.MATLAB.NET.Arrays.MWArray overSampleRatio)
        {
            // Arguments are positional. To supply a later argument, every earlier one must be
            // passed too.
            mcr.EvaluateFunction(0, "RxCal", inputFile, overSampleRatio);
        }
        
        
        /// <summary>
        /// Provides a single output, 3-input MWArrayinterface to the RxCal M-function.
        /// </summary>
        /// <param name="inputFile">Input argument #1</param>
        /// <param name="overSampleRatio">Input argument #2</param>
        /// <param name="crosstalkPP">Input argument #3</param>
        public void RxCal(MathWorks.MATLAB.NET.Arrays.MWArray inputFile, MathWorks.MATLAB.NET.Arrays.MWArray overSampleRatio, MathWorks.MATLAB.NET.Arrays.MWArray crosstalkPP)
        {
            mcr.EvaluateFunction(0, "RxCal", inputFile, overSampleRatio, crosstalkPP);
        }
        
        
        /// <summary>
        /// Provides a single output, 4-input MWArrayinterface to the RxCal M-function.
        /// </summary>
        /// <param name="inputFile">Input argument #1</param>
        /// <param name="overSampleRatio">Input argument #2</param>
        /// <param name="crosstalkPP">Input argument #3</param>
        /// <param name="xfrFile">Input argument #4</param>
        public void RxCal(MathWorks.MATLAB.NET.Arrays.MWArray inputFile, MathWorks.MATLAB.NET.Arrays.MWArray overSampleRatio, MathWorks.MATLAB.NET.Arrays.MWArray crosstalkPP, MathWorks.MATLAB.NET.Arrays.MWArray xfrFile)
        {
            mcr.EvaluateFunction(0, "RxCal", inputFile, overSampleRatio, crosstalkPP, xfrFile);
        }
        
        
        /// <summary>
        /// Provides a single output, 5-input MWArrayinterface to the RxCal M-function.
        /// </summary>
        /// <param name="inputFile">Input argument #1</param>
        /// <param name="overSampleRatio">Input argument #2</param>
        /// <param name="crosstalkPP">Input argument #3</param>
        /// <param name="xfrFile">Input argument #4</param>
        /// <param name="outFile">Input argument #5</param>
        public void RxCal(MathWorks.MATLAB.NET.Arrays.MWArray inputFile, MathWorks.MATLAB.NET.Arrays.MWArray overSampleRatio, MathWorks.MATLAB.NET.Arrays.MWArray crosstalkPP, MathWorks.MATLAB.NET.Arrays.MWArray xfrFile, MathWorks.MATLAB.NET.Arrays.MWArray outFile)
        {
            mcr.EvaluateFunction(0, "RxCal", inputFile, overSampleRatio, crosstalkPP, xfrFile, outFile);
        }
        
        
        /// <summary>
        /// Provides a single output, 6-input MWArrayinterface to the RxCal M-function.
        /// </summary>
        /// <param name="inputFile">Input argument #1</param>
        /// <param name="overSampleRatio">Input argument #2</param>
        /// <param name="crosstalkPP">Input argument #3</param>
        /// <param name="xfrFile">Input argument #4</param>
        /// <param name="outFile">Input argument #5</param>
        /// <param name="plotResp">Input argument #6</param>
        public void RxCal(MathWorks.MATLAB.NET.Arrays.MWArray inputFile, MathWorks.MATLAB.NET.Arrays.MWArray overSampleRatio, MathWorks.MATLAB.NET.Arrays.MWArray crosstalkPP, MathWorks.MATLAB.NET.Arrays.MWArray xfrFile, MathWorks.MATLAB.NET.Arrays.MWArray outFile, MathWorks.MATLAB.NET.Arrays.MWArray plotResp)
        {
            mcr.EvaluateFunction(0, "RxCal", inputFile, overSampleRatio, crosstalkPP, xfrFile, outFile, plotResp);
        }
        
        
        /// <summary>
        /// Provides the standard 0-input MWArray interface to the RxCal M-function.
        /// </summary>
        /// <param name="numArgsOut">The number of outputs for the M-function</param>
        /// <remarks>Unless otherwise stated, all outputs of this function return by reference. You do not need to pass a reference explicility.</remarks>
        public MathWorks.MATLAB.NET.Arrays.MWArray[] RxCal(int numArgsOut)
        {
			// numArgsOut sets how many outputs the runtime is asked to return, and the result
			// array comes straight from the runtime.
			return mcr.EvaluateFunction(numArgsOut, "RxCal");
        }
        
        
        /// <summary>
        /// Provides the standard 1-input MWArray interface to the RxCal M-function.
        /// </summary>
        /// <param name="numArgsOut">The number of outputs for the M-function</param>
        /// <param name="inputFile">Input argument #1</param>
        /// <remarks>Unless otherwise stated, all outputs of this function return by reference. You do not need to pass a reference explicility.</remarks>
        public MathWorks.MATLAB.NET.Arrays.MWArray[] RxCal(int numArgsOut, MathWorks.MATLAB.NET.Arrays.MWArray inputFile)
        {
            return mcr.EvaluateFunction(numArgsOut, "RxCal", inputFile);
        }
        
        
        /// <summary>
        /// Provides the standard 2-input MWArray interface to the RxCal M-function.
        /// </summary>
        /// <param name="numArgsOut">The number of outputs for the M-function</param>
        /// <param name="inputFile">Input argument #1</param>
        /// <param name="overSampleRatio">Input argument #2</param>
        /// <remarks>Unless otherwise stated, all outputs of this function return by reference. You do not need to pass a reference explicility.</remarks>
        public MathWorks.MATLAB.NET.Arrays.MWArray[] RxCal(int numArgsOut, MathWorks.MATLAB.NET.Arrays.MWArray inputFile, MathWorks.MATLAB.NET.Arrays.MWArray overSampleRatio)
        {
            return mcr.EvaluateFunction(numArgsOut, "RxCal", inputFile, overSampleRatio);
        }
        
        
        /// <summary>
        /// Provides the standard 3-input MWArray interface to the RxCal M-function.
        /// </summary>
        /// <param name="numArgsOut">The number of outputs for the M-function</param>
        /// <param name="inputFile">Input argument #1</param>
        /// <param name="overSampleRatio">Input argument #2</param>
        /// <param name="crosstalkPP">Input argument #3</param>
        /// <remarks>Unless otherwise stated, all outputs of this function return by reference. You do not need to pass a reference explicility.</remarks>
        public MathWorks.MATLAB.NET.Arrays.MWArray[] RxCal(int numArgsOut, MathWorks.MATLAB.NET.Arrays.MWArray inputFile, MathWorks.MATLAB.NET.Arrays.MWArray overSampleRatio, MathWorks.MATLAB.NET.Arrays.MWArray crosstalkPP)
        {
            return mcr.EvaluateFunction(numArgsOut, "RxCal", inputFile, overSampleRatio, crosstalkPP);
        }
        
        
        /// <summary>
        /// Provides the standard 4-input MWArray interface to the RxCal M-function.
        /// </summary>
        /// <param name="numArgsOut">The number of outputs for the M-function</param>
        /// <param name="inputFile">Input argument #1</param>
        /// <param name="overSampleRatio">Input argument #2</param>
        /// <param name="crosstalkPP">Input argument #3</param>
        /// <param name="xfrFile">Input argument #4</param>
        /// <remarks>Unless otherwise stated, all outputs of this function return by reference. You do not need to pass a reference explicility.</remarks>
        public MathWorks.MATLAB.NET.Arrays.MWArray[] RxCal(int numArgsOut, MathWorks.MATLAB.NET.Arrays.MWArray inputFile, MathWorks.MATLAB.NET.Arrays.MWArray overSampleRatio, MathWorks.MATLAB.NET.Arrays.MWArray crosstalkPP, MathWorks.MATLAB.NET.Arrays.MWArray xfrFile)
        {
            return mcr.EvaluateFunction(numArgsOut, "RxCal", inputFile, overSampleRatio, crosstalkPP, xfrFile);
        }
        
        
        /// <summary>
        /// Provides the standard 5-input MWArray interface to the RxCal M-function.
        /// </summary>
        /// <param name="numArgsOut">The number of outputs for the M-function</param>
        /// <param name="inputFile">Input argument #1</param>
        /// <param name="overSampleRatio">Input argument #2</param>
        /// <param name="crosstalkPP">Input argument #3</param>
        /// <param name="xfrFile">Input argument #4</param>
        /// <param name="outFile">Input argument #5</param>
        /// <remarks>Unless otherwise stated, all outputs of this function return by reference. You do not need to pass a reference explicility.</remarks>
        public MathWorks.MATLAB.NET.Arrays.MWArray[] RxCal(int numArgsOut, MathWorks.MATLAB.NET.Arrays.MWArray inputFile, MathWorks.MATLAB.NET.Arrays.MWArray overSampleRatio, MathWorks.MATLAB.NET.Arrays.MWArray crosstalkPP, MathWorks.MATLAB.NET.Arrays.MWArray xfrFile, MathWorks.MATLAB.NET.Arrays.MWArray outFile)
        {
            return mcr.EvaluateFunction(numArgsOut, "RxCal", inputFile, overSampleRatio, crosstalkPP, xfrFile, outFile);
        }
        
        
        /// <summary>
        /// Provides the standard 6-input MWArray interface to the RxCal M-function.
        /// </summary>
        /// <param name="numArgsOut">The number of outputs for the M-function</param>
        /// <param name="inputFile">Input argument #1</param>
        /// <param name="overSampleRatio">Input argument #2</param>
        /// <param name="crosstalkPP">Input argument #3</param>
        /// <param name="xfrFile">Input argument #4</param>
        /// <param name="outFile">Input argument #5</param>
        /// <param name="plotResp">Input argument #6</param>
        /// <remarks>Unless otherwise stated, all outputs of this function return by reference. You do not need to pass a reference explicility.</remarks>
        public MathWorks.MATLAB.NET.Arrays.MWArray[] RxCal(int numArgsOut, MathWorks.MATLAB.NET.Arrays.MWArray inputFile, MathWorks.MATLAB.NET.Arrays.MWArray overSampleRatio, MathWorks.MATLAB.NET.Arrays.MWArray crosstalkPP, MathWorks.MATLAB.NET.Arrays.MWArray xfrFile, MathWorks.MATLAB.NET.Arrays.MWArray outFile, MathWorks.MATLAB.NET.Arrays.MWArray plotResp)
        {
            // Same order as the void overloads. numArgsOut comes first, then the inputs from
            // inputFile through plotResp.
            return mcr.EvaluateFunction(numArgsOut, "RxCal", inputFile, overSampleRatio, crosstalkPP, xfrFile, outFile, plotResp);
        }
        
        
        /// <summary>
        /// This method will cause a MATLAB figure window to behave modally.  This applies to all figure
        /// windows created with an MWMCR instance (or an instance of a MWMCR-derived class).  The method will
        /// not return until all the figure windows associated with this component have been closed.
        /// </summary>
        /// <remarks>
        /// In parallel with this, an instance of a MWMCR class monitors all figures created through associated MATLAB
        /// functions. When such a figure is created, a reference count associated with the instance is incremented
        /// and that figure is marked internally as being monitored by that instance. When any such figure is destroyed
        /// its internal mark is removed and the instance's reference count is decremented. Since all figures must
        /// be closed before the instance can be freed (see <see cref="MWMCR.Dispose"/>), the WaitForFiguresToDie call
        /// here will, in effect, block until all such figures have been destroyed.
        /// </remarks>
        public void WaitForFiguresToDie()
        {
            // The runtime is static, so this waits on figures created through any SAS3RxCal
            // instance, not only this one.
            mcr.WaitForFiguresToDie();
        }

		#region Class Data
		/// <summary>
		/// Static, so all instances share one runtime. It is assigned only in the static
		/// constructor and is null if that constructor did not complete.
		/// </summary>
		private static MathWorks.MATLAB.NET.Utility.MWMCR mcr;

		private bool disposed;
		#endregion
    }
}
#pragma warning restore 1591
