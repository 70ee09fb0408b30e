#region Using directives


#endregion

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// A structure to represent measurement results from a jitter trend/bath
    /// </summary>
    public struct ScopeMeasResult
    {
        /// <summary>   The current measurement value. </summary>
        public double Current;

        /// <summary>   The minimum measurement value. </summary>
        public double Min;           

        /// <summary>   The maximum measurement value. </summary>
        public double Max;           

        /// <summary>   The average measurement value. </summary>
        public double Mean;          

        /// <summary>   The measurement's standard deviation. </summary>
        public double StdDev;        

        /// <summary>   The measurement's number of samples. </summary>
        public int NoOfMeas;   

        /// <summary>   
        /// The measurement's result state as integer.
        /// </summary>
        public int ResultState;      

        /// <summary>   Constructor. </summary>
        public ScopeMeasResult(double curr, double min, double max, double mean, double std, int number, int state)
        {
            // Fields are assigned in parameter order; std is StdDev, number is NoOfMeas, and state
            // is ResultState.
            Current = curr;
            Min = min;
            Max = max;
            Mean = mean;
            StdDev = std;
            NoOfMeas = number;
            ResultState = state;
        }
    }
}
