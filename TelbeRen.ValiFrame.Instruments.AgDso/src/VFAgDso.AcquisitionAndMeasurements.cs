namespace TelbeRen.ValiFrame.Instruments {
    using System;
    using System.Globalization;

    /// <summary>
    /// Implements the common functionalities for Velmevio Agilent Oscilloscopes
    /// </summary>
    public partial class VFAgDso : VFVisaInstrument, IVFOscilloscope, IVFInstrument, IVFTimeBase, IVFTrigger, IVFScopeWaveform, IVFHistogram, IVFMaskTest, IVFMarker, IVFMeasurement, IVFEzjitPlus
            //This region will be replaced for all real time oscilloscopes
            #region ReplaceableRegion "RealtimeScope-Interface"

        , IVFRealTimeOscilloscope,

        IVFPatternSearch
        , IVFEqualizer
        #endregion "RealtimeScope-Interface"
    {
        /// <summary>
        /// Clears the status register and empties the Error Queue.
        /// </summary>
        public void ClearStatus()
        {
            // When not connected, the setter methods silently do nothing. The query methods do not
            // check Connected.
            if (!this.Connected)
                return;
            this.SendCommand("*CLS");
        }

        /// <summary>
        /// Stops a running acquisition that is acquiring update waveforms, then initiates one or more acquisitions 
        /// until the specified number of acquisitions is complete.
        /// </summary>        
        public void SingleAcquisition()
        {
            if (!this.Connected)
                return;
            this.SendCommand(":SING");
        }

        /// <summary>
        /// Gets the state of the analyzer.
        /// </summary>        
        /// <returns>Returns the current acquisition state of the oscilloscope.</returns>
        public AcquisitionStateE GetAcquisitionState()
        {
            var ret = this.QueryString(":AST?");
            // Enum.Parse is case-sensitive by default and throws if the reply is not exactly an
            // AcquisitionStateE member name, including when it has trailing whitespace.
            return (AcquisitionStateE)Enum.Parse(typeof(AcquisitionStateE), ret);
        }

        /// <summary>
        /// Gets a value whether the analyzer has finished processing all acquired waveform data.
        /// </summary>        
        /// <returns>Returns true if the analyzer has finished processing all acquired waveform data; otherwise false.</returns>
        public bool GetProcessingComplete()
        {
            // Only the exact reply "+1" counts as complete. "1", "+1 " or any other text returns
            // false.
            return this.QueryString(":PDER?") == "+1";
        }

        /// <summary>
        /// Gets a value whether the last or current calibration for the oscilloscope module has been completed.
        /// </summary>        
        /// <returns>Returns true if the last or current acquisition is complete; otherwise false.</returns>
        public bool GetAcquisitionComplete()
        {
            return this.QueryString(":ADER?") == "+1";
        }

        /// <summary>
        /// Converts a string representing a month in capital letters to its corresponding format in integer.
        /// </summary>
        /// <param name="monthString">String with abreviation of the month in capital letters.</param>
        /// <param name="correspondingScpiCommand">The SCPI command issued to receive a result that is processed by this method.</param>
        /// <returns>Returns a string with the corresponding integer with two characters.</returns>
        String MonthStringToIntString(String monthString, String correspondingScpiCommand)
        {
            // Only exact upper-case three-letter abbreviations match, so "Jan" or "JANUARY" fall
            // through to the exception.
            switch (monthString)
            {
                case "JAN":
                    return "01";
                case "FEB":
                    return "02";
                case "MAR":
                    return "03";
                case "APR":
                    return "04";
                case "MAY":
                    return "05";
                case "JUN":
                    return "06";
                case "JUL":
                    return "07";
                case "AUG":
                    return "08";
                case "SEP":
                    return "09";
                case "OCT":
                    return "10";
                case "NOV":
                    return "11";
                case "DEC":
                    return "12";
            }

            // The command is named in the message so that a decoding failure can be traced to the
            // query that caused it.
            throw new Exception("Could not Decode Response from the SCPI Command <" + correspondingScpiCommand + ">");

        }

        /// <summary>
        /// Queries the oscilloscope to get the date of the last time the oscilloscope module was calibrated by the user.
        /// </summary>
        /// <returns>Returns the date in DateTime format.</returns>
        /// <exception cref="System.Exception">Thrown if there was a failure decoding the response from the oscilloscope.</exception>
        public DateTime GetUserCalibrationDate()
        {
            var response = this.QueryString(":CALibrate:DATE?");
            String[] dates = response.Split(',');
            // The first comma-separated field is expected to read day, three-letter month, year,
            // then time as hh:mm:ss, separated by single spaces. Any other layout throws on
            // indexing, parsing or the month lookup.
            String[] userCalibration = dates[0].Split(' ');
            // The month abbreviation is replaced in place by its two-digit number, so index 1 can
            // go through Convert.ToInt32 like the other fields.
            userCalibration[1] = MonthStringToIntString(userCalibration[1], ":CALibrate:DATE?");

            String[] hourTimeString = userCalibration[3].Split(':');
            // DateTime takes year, month, day, so the fields are read in the order 2, 1, 0. An
            // out-of-range value throws ArgumentOutOfRangeException.
            DateTime userCalDateTime = new DateTime(Convert.ToInt32(userCalibration[2]),
                                                    Convert.ToInt32(userCalibration[1]),
                                                    Convert.ToInt32(userCalibration[0]),
                                                    Convert.ToInt32(hourTimeString[0]),
                                                    Convert.ToInt32(hourTimeString[1]),
                                                    Convert.ToInt32(hourTimeString[2]));

            return userCalDateTime;
        }

        /// <summary>
        /// Queries the oscilloscope to get the date of the last time the oscilloscope module was calibrated at factory.
        /// </summary>
        /// <returns>Returns the date in DateTime format.</returns>
        /// <exception cref="System.Exception">Thrown if there was a failure decoding the response from the oscilloscope.</exception>
        public DateTime GetTimeScaleCalibrationDate()
        {
            var response = this.QueryString(":CALibrate:DATE?");
            String[] dates = response.Split(',');
            // The time-scale calibration date is the second comma-separated field. A reply with
            // only one field throws IndexOutOfRangeException.
            String[] timeScaleCalibration = dates[1].Split(' ');
            timeScaleCalibration[1] = MonthStringToIntString(timeScaleCalibration[1], ":CALibrate:DATE?");

            String[] hourTimeString = timeScaleCalibration[3].Split(':');

            DateTime timeScaleCalDateTime = new DateTime(Convert.ToInt32(timeScaleCalibration[2]),
                                                         Convert.ToInt32(timeScaleCalibration[1]),
                                                         Convert.ToInt32(timeScaleCalibration[0]),
                                                         Convert.ToInt32(hourTimeString[0]),
                                                         Convert.ToInt32(hourTimeString[1]),
                                                         Convert.ToInt32(hourTimeString[2]));

            return timeScaleCalDateTime;
        }

        /// <summary>
        /// Queries the oscilloscope to get the temperature, in Celsius, difference, between the oscilloscope software and factory time scale calibration.
        /// </summary>
        /// <returns>Returns the temperature differential as an integer in Celsius.</returns>
        /// <exception cref="System.Exception">Thrown if there was a failure decoding the response from the oscilloscope.</exception>
        public int GetTimeScaleCalibrationTempDifference()
        {
            /// <example>
            /// the return for the following SCPI command 
            /// ":CALibrate:TEMP?"
            /// 
            /// is like: 
            /// 
            /// factoryCalibration(degC),userCalibration(degC) 
            /// </example>

            var response = this.QueryString(":CALibrate:TEMP?");
            String[] temperatures = response.Split(',');

            // The cast truncates toward zero, so 3.7 becomes 3 and -2.9 becomes -2. Double.Parse
            // uses the invariant culture when reading the reply.
            return (int)Double.Parse(temperatures[0], System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Queries the oscilloscope to get the temperature, in Celsius, difference, between the oscilloscope software and user time scale calibration.
        /// </summary>
        /// <returns>Returns the temperature differential as an integer in Celsius.</returns>
        /// <exception cref="System.Exception">Thrown if there was a failure decoding the response from the oscilloscope.</exception>
        public int GetUserCalibrationTempDifference()
        {
            /// <example>
            /// the return for the following SCPI command 
            /// ":CALibrate:TEMP?"
            /// 
            /// is like: 
            /// 
            /// factoryCalibration(degC),userCalibration(degC) 
            /// </example>

            var response = this.QueryString(":CALibrate:TEMP?");
            String[] temperatures = response.Split(',');

            // The user calibration value is the second field. A reply without a comma throws
            // IndexOutOfRangeException.
            return (int)Double.Parse(temperatures[1], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Verifies that the measurement result is valid.
        /// </summary>
        /// <param name="resultValue">result value to test.</param>
        /// <returns>False if the result is a positive or negative infinity or any other known invalid result value.</returns>
        public bool IsResultValid(double resultValue)
        {
            // Only an exact match with m_InvalidValue is treated as invalid. Infinities and NaN
            // that differ from it pass as valid.
            return resultValue != m_InvalidValue;
        }

        /// <summary>
        /// Waits until all pending operations are complete.
        /// </summary>
        /// <returns>Returns true if the operation is complete.</returns>
        public bool WaitOperationComplete()
        {
            // The reply must be exactly "1". Any other text, including one with trailing
            // whitespace, returns false without throwing.
            return this.QueryString("*OPC?") == "1";
        }

        /// <summary>
        /// Sets the type of binary operation that will be executed on the chosen 
        /// function or math function.
        /// </summary>
        /// <param name="operation">The type of operation that will be executed.</param>
        /// <param name="function">The scope function or math function that the operation will be applied on.</param>
        /// <param name="sourceA">The first operand.</param>
        /// <param name="sourceB">The second operand.</param>
        public void SetMathFunction(DsoMathFunctionE operation, DSOFunctionE function, ScopeSourceE sourceA, ScopeSourceE sourceB)
        {
            if (!this.Connected)
                return;
            String op = "";
            switch (operation)
            {
                case DsoMathFunctionE.SUBT:
                    op = ":SUBTract";
                    break;
                case DsoMathFunctionE.ADD:
                    op = ":ADD";
                    break;
                case DsoMathFunctionE.COMM:
                    op = ":COMM";
                    break;
                default:
                    throw new NotImplementedException("Operation: " + operation);
            }
            // The enum names of the function and the sources are sent as written, so they must
            // match the instrument's keywords.
            this.SendCommand(":" + function.ToString() + op + " " + sourceA + "," + sourceB);
        }

        /// <summary>
        /// Sets the type of ternary operation that will be executed on the chosen 
        /// function or math function.
        /// </summary>
        /// <param name="operation">The type of operation that will be executed.</param>
        /// <param name="function">The scope function or math function that the operation will be applied on.</param>
        /// <param name="sourceA">The first operand.</param>
        /// <param name="sourceB">The second operand.</param>
        /// <param name="sourceC">The third operand.</param>
        public void SetMathFunction(DSOFunctionE function, DsoMathFunctionE operation, ScopeSourceE sourceA, ScopeSourceE sourceB, ScopeSourceE sourceC)
        {
            if (!this.Connected)
                return;
            // The three-source form rejects operations that take one or two operands. Every other
            // operation is sent using its enum name as the command keyword.
            if(operation == DsoMathFunctionE.ADD ||
               operation == DsoMathFunctionE.SUBT ||
               operation == DsoMathFunctionE.COMM ||
               operation == DsoMathFunctionE.DIFF)
            {
                throw new NotSupportedException(String.Format("Operation {0}", operation));
            }
            // The enum name becomes the command keyword, so renaming a DsoMathFunctionE member
            // changes the command sent to the scope.
            String op = String.Format(":{0}", operation);
            this.SendCommand(":" + function.ToString() + op + " " + sourceA + "," + sourceB + "," + sourceC);
        }

        /// <summary>
        /// Defines the source MATLAB operator for the specified math expression. The source expression includes one or two operators or functions and one or two operands. 
        /// Operators are standard MATLAB notation. For example ? for subtraction.
        /// </summary>
        /// <param name="function">math function that the operation will be applied on.</param>
        /// <param name="matlabOperator">string of MATLAB operators to be used for the MATLAB operation. It includes one or two operators or functions and one or two operands of the form."</param>
        public void SetMatlabOperator(DSOFunctionE function, String matlabOperator)
        {
            if (!this.Connected)
                return;
            this.SendCommand(":" + function.ToString() + ":MATLab:OPERator " + matlabOperator.ToScpiString());
        }

        /// <summary>
        /// Defines the source MATLAB operator for the specified math expression. The source expression includes one or two operators or functions and one or two operands. 
        /// Operators are standard MATLAB notation. For example ? for subtraction.
        /// </summary>
        /// <param name="function">math function that the operation will be applied on.</param>
        /// <param name="matlabControl">string of MATLAB operators to be used for the MATLAB operation. It includes one or two operators or functions and one or two operands of the form."</param>
        /// <param name="controlStringorValue">string or value entered here is supplied to the MATLAB engine and used in a function call in the expression that makes up the math operation.</param>
        public void SetMatlabControl(DSOFunctionE function, MatlabControlE matlabControl, String controlStringorValue)
        {
            if (!this.Connected)
                return;
            this.SendCommand(":" + function.ToString() + ":MATLab:" + matlabControl.ToString() + " " + controlStringorValue);
        }

        /// <summary>
        /// Sets the type of unary operation or function that will be executed on the chosen 
        /// function or math function.
        /// </summary>
        /// <param name="operation">The type of operation or function that will be executed.</param>
        /// <param name="function">The scope function or math function that the operation will be applied on.</param>
        /// <param name="source">The operand.</param>
        public void SetMathFunction(DsoMathFunctionE operation, DSOFunctionE function, ScopeSourceE source)
        {
            if (!this.Connected)
                return;

            String op = "";
            // Only these four operations take a single source. All others throw, so nothing is
            // sent for them.
            switch (operation)
            {
                case DsoMathFunctionE.BitsToVolts:
                case DsoMathFunctionE.DIFF:
                case DsoMathFunctionE.EXP:
                case DsoMathFunctionE.INV:
                    op = ":" + operation.ToString();
                    break;
                default:
                    throw new NotSupportedException("Function " + operation.ToString() + " can not be called with one parameter.");
            }

            String expression = ":" + function.ToString() + op + " " + source;
            this.SendCommand(expression);
        }

        /// <summary>
        /// Sets the type of operation or function that will be executed on the chosen 
        /// function or math function. The operation family contains an extra parameter
        /// at the first position.
        /// </summary>
        /// <param name="operation">The type of operation that will be executed.</param>
        /// <param name="function">The scope function or math function that the operation will be applied on.</param>
        /// <param name="source">The operand.</param>
        /// <param name="val">The numeric parameter.</param>
        public void SetMathFunction(DsoMathFunctionE operation, DSOFunctionE function, ScopeSourceE source, double val)
        {
            if (!this.Connected)
                return;

            String op = "";
            // These operations take a source plus a numeric argument. val is formatted with
            // ToString, using the invariant culture.
            switch (operation)
            {
                case DsoMathFunctionE.ADD:
                case DsoMathFunctionE.AVER:
                case DsoMathFunctionE.COMM:
                case DsoMathFunctionE.SMO:
                case DsoMathFunctionE.SUBT:
                case DsoMathFunctionE.MULT:
                    op = ":" + operation.ToString();
                    break;
                default:
                    throw new NotSupportedException("Function " + operation.ToString() + " can not be called with an numeric parameter.");
            }

            this.SendCommand(":" + function.ToString() + op + " " + source + "," + val.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the type of operation or function, used for some measurements, that will be executed on the chosen 
        /// function or math function.
        /// </summary>
        /// <param name="measFunction">The type of operation or function that will be executed.</param>
        /// <param name="function">The scope function or math function that the operation will be applied on.</param>
        /// <param name="value">The operand.</param>
        public void SetMeasFunction(DsoMeasFunctionE measFunction, DSOFunctionE function, String value)
        {
            if (!this.Connected)
                return;

            String op = "";
            // Delta is the only measurement function accepted. Everything else throws before any
            // command is sent.
            if (measFunction == DsoMeasFunctionE.DELTatime)
                op = ":" + measFunction.ToString();
            else
                throw new ApplicationException("Function " + measFunction.ToString() + " is not supported");

            this.SendCommand(":" + function.ToString() + op + " " + value);
        }

        public void SetUserFunction(string function)
        {
            // This always throws, whatever the argument.
            throw new Exception("The user defined math function is not an option for this instrument");
        }

        /// <summary>
        /// Set the display of the specified scope timed web source property.
        /// </summary>
        /// <param name="source">Scope channel source</param>
        /// <param name="value">Specify the display of the web source.</param>
        public void DisplaySource(ScopeSourceE source, bool value,
            EqualizerSourceE eqSource = EqualizerSourceE.Undefined)
        {
            if (!this.Connected)
                return;


            // display setup for built-in equalizer is constructed differently on 90000 X and A/Q/Z Series
            string valueAsBool = value.ToScpiString();
            if (source == ScopeSourceE.EQUalized)
            {
                // Firmware older than the multi-lane minimum only has the single processing-chain
                // display switch. Newer firmware addresses the equalizer per lane.
                if (this.InstrumentRevisionObject < MiniumVersionForMultiLaneEqualization)
                {
                    this.SendCommand(":SPRocessing:CTLequalizer:DISPlay " + valueAsBool);
                }
                else
                {
                    string commandString = GetLaneIdentifier(eqSource) + ":EQUalizer:CTLE:STATe " + valueAsBool;
                    this.SendCommand(commandString);
                }
            }
            else
            {
                this.SendCommand(":" + source.ToString() + ":DISPlay " + valueAsBool);
            }


            // wait until display set
            this.WaitOperationComplete();
        }

        /// <summary>
        /// Start a save of the scope display to an specified image file.
        /// </summary>
        /// <param name="path">Path to image file.</param>
        public void MakeScreenshot(String path)
        {
            // Quotes are added around the path. A path that itself contains a double quote breaks
            // the command string.
            this.SendCommand(":DISK:SIMage " + "\"" + path + "\"");
        }

        public bool GetScreenshot(String imageCompletePath)
        {
            byte[] imageData;
            int imageSize;
            try
            {
                // The screen image is requested as PNG bytes and written unchanged.
                imageData = QueryUInt8Array("Get scope screenshot", ":DISPlay:DATA? PNG");
                imageSize = imageData.Length;

                // An existing file is replaced by the image.
                System.IO.FileStream stream = System.IO.File.Open(imageCompletePath, System.IO.FileMode.Create,
                                                                   System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                stream.Write(imageData, 0, imageSize);
                stream.Close();
                this.Log.Internal(String.Format("Screen image ({0} bytes) written to {1}", imageSize, imageCompletePath));
            }
            catch (System.Exception)
            {
                this.Log.Warning("Could not save scope screenshot to " + imageCompletePath);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the Aux Output signal to be used in several calibration modes
        /// </summary>
        /// <param name="mode">Aux Output signal after calibration</param>
        /// <param name="dcVoltage">DC voltage output value if DC is selected</param>
        public void SetAuxOutput(AuxOutputModeE mode, double dcVoltage)
        {
            String setmode = ":CALibrate:OUTPut " + mode.ToString();

            // The DC voltage is only appended for DC. In all other modes it is ignored.
            if (mode == AuxOutputModeE.DC)
                setmode = setmode + "," + dcVoltage.ToString(CultureInfo.InvariantCulture);

            this.SendCommand(setmode);
        }

        /// <summary>
        /// Gets the current setting of the Aux Output
        /// </summary>
        public AuxOutputModeE GetAuxOutput()
        {
            var ret = this.QueryString(":CALibrate:OUTPut?");
            // The reply must exactly match an AuxOutputModeE member name, or Enum.Parse throws.
            return (AuxOutputModeE)Enum.Parse(typeof(AuxOutputModeE), ret);
        }

        /// <summary>
        /// Measures the amplitude of waveform on a specified scope source tile.
        /// </summary>
        /// <param name="source">The screen tile number to measure on.</param>
        /// <param name="measurementSetup">Setup for the measurement, null if scope front panel settings should be used.</param>                
        /// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>		
        /// <returns>Returns the amplitude of waveform.</returns>
        public double MeasureVAmplitude(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup,
                                        double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);

            //VAmptd equals Vamp but does not take the path between two events into account.
            SendCommand(":MEAS:VAMP " + source);

            //We have to wait for the measurement result to have a meaningful statistical basis. 
            //So we wait three times the integrationTime. 
            return GetAmplitude(source, integrationTimeInSeconds * 3000);
        }

        /// <summary>
        /// Measures the amplitude of waveform on a specified scope source tile.
        /// This method clears the display before measured.
        /// </summary>
        /// <param name="source">The screen tile number to measure on.</param>
        /// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>
        /// <returns>Returns the amplitude of waveform</returns>
        public double MeasureVAmplitudeRepeated(ScopeSourceE source, double integrationTimeInSeconds)
        {
            // No measurement is defined here, so this relies on a V amptd measurement already
            // being set up on the source.
            this.ClearDisplay();
            return GetAmplitude(source, integrationTimeInSeconds * 1000);
        }


        /// <summary>
        /// Gets the Vamplitude of the specified scope source tile.
        /// </summary>
        /// <param name="source">The screen tile number to measure on.</param>
        /// <param name="integrationTime">Time the scope should wait until the result is fetched.</param>
        /// <returns>Returns the amplitude of waveform</returns>
        private double GetAmplitude(ScopeSourceE source, double integrationTime)
        {
            // The cast to int truncates fractional milliseconds, so 1500.9 becomes 1500. An
            // argument above int.MaxValue milliseconds does not produce a sensible sleep.
            System.Threading.Thread.Sleep((int)integrationTime);
            var ret = this.GetResult("V amptd", source, ScopeSourceE.None);
            double result = ret.Mean;
            // A mean above 1e9 is treated as the instrument's "no result" marker. Real amplitudes
            // are many orders of magnitude smaller, so this limit only separates valid values from
            // the sentinel.
            if (result > VFAgDsoConst.LargestExpectedNumber)
            {
                Log.Critical("V amptd measurement failed. No valid signals were found.");
                throw new ApplicationException("V amptd measurement failed. No valid signals were found.");
            }

            return result;
        }


        /// <summary>
        /// Measure the time difference between two scope source tiles (skew).
        /// The measurement setup can be changed to specify threshold and edge.
        /// </summary>
        /// <param name="sourceA">The first screen tile edge number to measure on.</param>
        /// <param name="sourceB">The second screen tile edge number to measure on.</param>
        /// <param name="measurementSetup">Setup for the measurement, null if scope front panel settings should be used.</param>
        /// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>
        /// <param name="maxStdDev">maximum deviation of skew value, default 1e9.</param>
        /// <returns>Returns the time difference between sourceA & sourceB (skew).</returns>
        public double MeasureSkew(ScopeSourceE sourceA, ScopeSourceE sourceB, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds, double maxStdDev)
        {
            SetMeasurementParameter(measurementSetup);

            if (sourceB == ScopeSourceE.None)
            {
                // With no second source, the delta is measured on sourceA alone.
                SendCommand(":MEAS:DELT " + sourceA);
            }
            else
            {
                SendCommand(":MEAS:DELT " + sourceA + ", " + sourceB);
            }

            System.Threading.Thread.Sleep((int)(1000 * integrationTimeInSeconds));

            double result = 0;

            var ret = this.GetResult("Time", sourceA, sourceB);

            result = ret.Mean;


            // The scope result is rejected if the mean looks like the no-result marker or if its
            // spread reaches maxStdDev. Either case falls back to a direct query of the delta-time
            // value.
            if ((result > VFAgDsoConst.LargestExpectedNumber) || (ret.StdDev >= maxStdDev))
            {
                //try querying
                result = QueryDouble("Skew", ":MEAS:DELT? " + sourceA + ", " + sourceB);
                // The retry check only tests the queried value, since the direct query returns no
                // spread.
                if (result > VFAgDsoConst.LargestExpectedNumber)
                {
                    throw new ApplicationException("Skew measurement failed. No valid signals were found.");
                }

            }
            return result;
        }

        /// <summary>
        /// Measure the time difference between two scope source tiles (skew).
        /// The measurement setup can be changed to specify threshold and edge.
        /// </summary>
        /// <param name="sourceA">The first screen tile edge number to measure on.</param>
        /// <param name="sourceB">The second screen tile edge number to measure on.</param>
        /// <param name="measurementSetup">Setup for the measurement, null if scope front panel settings should be used.</param>
        /// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>		
        /// <returns>Returns the time difference between sourceA & sourceB (skew).</returns>
        public double MeasureSkew(ScopeSourceE sourceA, ScopeSourceE sourceB, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            // A maxStdDev of 1e9 means the spread check only trips on a standard deviation of at
            // least 1e9 seconds. In effect, only the mean decides validity here.
            return MeasureSkew(sourceA, sourceB, measurementSetup, integrationTimeInSeconds, 1e9);
        }

        /// <summary>
        /// Measure the time difference between two scope channels (skew).
        /// This method clears the display before measured.
        /// </summary>
        /// <param name="sourceA">The first channel to measure on.</param>
        /// <param name="sourceB">The second channel to measure on.</param>
        /// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>
        /// <returns>Returns the time difference between sourceA & sourceB (skew).</returns>
        public double MeasureSkewRepeated(ScopeSourceE sourceA, ScopeSourceE sourceB, double integrationTimeInSeconds)
        {
            // As the measurement setup is unchanged and no ClearDisplay command is send, there is a problem with 
            // the eye contours. There are showing the latest result, however, no new calculation takes place.
            // That is why a ClearDisplay is send. 
            // For Auto Optimization, the repeated mode is used, however, this may lead to a 
            // time delay due to the clearing of the display.

            this.ClearDisplay();

            System.Threading.Thread.Sleep((int)(1000 * integrationTimeInSeconds));

            // Unlike MeasureSkew, no spread limit and no direct-query fallback are applied here.
            double result = GetResult("Time", sourceA, sourceB).Mean;

            if (result > VFAgDsoConst.LargestExpectedNumber)
            {
                throw new ApplicationException("Skew measurement failed. No valid signals were found.");
            }


            return result;
        }


        /// <summary>
        /// Measures the rise time on a scope tile.
        /// </summary>
        /// <param name="source">Scope channel to be measured.</param>		
        /// <param name="measurementSetup">Setup for the measurement, null if scope front panel settings should be used.</param>
        /// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>	
        /// <returns>Returns the rise time.</returns>
        public double MeasureRiseTime(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);

            this.SendCommand(":MEAS:RIS " + source);
            System.Threading.Thread.Sleep((int)(1000 * integrationTimeInSeconds));

            var ret = this.GetResult("Rise time", source, ScopeSourceE.None);
            double result = ret.Mean;

            // Same no-result limit as the amplitude: a mean above 1e9 means no edges were found.
            if (result > VFAgDsoConst.LargestExpectedNumber)
            {
                Log.Critical("Rise time measurement failed. No valid signals were found.");
                throw new ApplicationException("Rise time measurement failed. No valid signals were found.");
            }

            return result;
        }

        public double MeasureFallTime(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, double integrationTimeInSeconds)
        {
            SetMeasurementParameter(measurementSetup);
            // The display is cleared after the setup is applied and before the measurement is
            // added, so old statistics do not mix into the fall-time mean.
            this.ClearDisplay();
            this.SendCommand(":MEAS:FALL " + source);
            System.Threading.Thread.Sleep((int)(1000 * integrationTimeInSeconds));

            var ret = this.GetResult("Fall time", source, ScopeSourceE.None);
            double result = ret.Mean;

            if (result > VFAgDsoConst.LargestExpectedNumber)
            {
                Log.Critical("Fall time measurement failed. No valid signals were found.");
                throw new ApplicationException("Fall time measurement failed. No valid signals were found.");
            }

            return result;
        }
        private IInstrumentParameter<bool> AnalyzeAllEdges
        {
            get { return new ScpiParameter<bool>(this, ":ANALyze:AEDGes", false); }
        }
        private IInstrumentParameter<ScopeSourceE> MeasureDataRateCommand
        {
            get { return new ScpiParameter<ScopeSourceE>(this, ":MEASure:DATarate", ScopeSourceE.CHANnel1); }
        }

        public double MeasureDataRate(ScopeSourceE source, TimeSpan integrationTime)
        {
            // The current all-edges setting is read before it is changed. The finally block puts
            // it back even when the data-rate measurement throws.
            var setting = AnalyzeAllEdges.Get();

            try
            {
                // All-edges analysis is switched on before the data-rate measurement is defined on
                // the source.
                AnalyzeAllEdges.Set(true);
                MeasureDataRateCommand.Set(source);
                return this.GetDataRate(source, integrationTime);
            }
            finally
            {
                AnalyzeAllEdges.Set(setting);
            }
        }

        private double GetDataRate(ScopeSourceE source, TimeSpan integrationTime)
        {
            System.Threading.Thread.Sleep(integrationTime);
            
            var ret = this.GetResult("Data rate", source, ScopeSourceE.None);
            double result = ret.Mean;
            // Only an exact match with Infinite counts as a failed data-rate result. Large finite
            // values are returned unchanged.
            if (result == Infinite)
            {
                Log.Critical("Data rate measurement failed. No valid signals were found.");
                throw new ApplicationException("Data Rate measurement failed. No valid signals were found.");
            }

            return result;
        }

        /// <summary>
		/// Measure the Frequency of scope tile (rise or falling edge begins to the same edge of the next.
		/// </summary>
		/// <param name="source">Scope channel to be measured.</param>		
        /// <param name="measurementSetup">Setup for the measurement, null if scope front panel settings should be used.</param>
		/// <param name="direction">Specify whether rising or falling edge Default Positive edge.</param>
		/// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>
		/// <returns>Returns the Frequency between two edges</returns>
		public double MeasureFrequency(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, EdgeDirectionE direction, double integrationTimeInSeconds)
		{
            this.SetMeasurementParameter(measurementSetup);

            this.SendCommand(":MEASure:FREQuency " + source.ToString() + "," + direction.ToString());

			// The frequency limit is 1e20 instead of 1e9, because real frequencies can exceed 1e9.
			return this.GetFrequency(source, integrationTimeInSeconds);
		}

        /// <summary>
        /// Measure the Frequency of scope tile (rise or falling edge begins to the same edge of the next.
        /// </summary>
        /// <param name="source">Scope channel to be measured.</param>		
        /// <param name="direction">Specify whether rising or falling edge.</param>
        /// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>
        /// <returns>Returns the Frequency between two edges</returns>
        public double MeasureFrequencyRepeated(ScopeSourceE source, EdgeDirectionE direction, double integrationTimeInSeconds)
        {
            this.ClearDisplay();

            return GetFrequency(source, integrationTimeInSeconds);
        }

        private double GetFrequency(ScopeSourceE source, double integrationTimeInSeconds)
        {
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000.0));

            var ret = this.GetResult("Frequency", source, ScopeSourceE.None);
            double result = ret.Mean;
            if (result > 1e20)// the m_InvalidValue is too large a the starting point, thus this is set as hard coded value.
            {
                Log.Critical("Frequency measurement failed. No valid signals were found.");
                throw new ApplicationException("Frequency measurement failed. No valid signals were found.");
            }

            return result;
        }

        /// <summary>
		/// Measure the Period of scope tile (rising or falling edge begins to the same edge of the next.
		/// </summary>
		/// <param name="source">Scope channel to be measured.</param>		
        /// <param name="measurementSetup">Setup for the measurement, null if scope front panel settings should be used.</param>
		/// <param name="direction">Specify whether rising or falling edge Default Positive edge.</param>
		/// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>
		/// <returns>Returns the Period between two edges</returns>
		public ScopeMeasResult MeasurePeriod(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup, EdgeDirectionE direction, double integrationTimeInSeconds)
		{
            this.SetMeasurementParameter(measurementSetup);
            this.SendCommand(":MEASure:PERiod " + source.ToString() + "," + direction.ToString());

            return GetPeriod(source, integrationTimeInSeconds);
		}

        /// <summary>
        /// Measure the Period of scope tile (rising or falling edge begins to the same edge of the next.
        /// </summary>
        /// <param name="source">Scope channel to be measured.</param>		
        /// <param name="direction">Specify whether rising or falling edge.</param>
        /// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>
        /// <returns>Returns the Period between two edges</returns>
        public ScopeMeasResult MeasurePeriodRepeated(ScopeSourceE source, EdgeDirectionE direction, double integrationTimeInSeconds)
        {
            this.ClearDisplay();

            return GetPeriod(source, integrationTimeInSeconds);
        }

        private ScopeMeasResult GetPeriod(ScopeSourceE source, double integrationTimeInSeconds)
        {
            System.Threading.Thread.Sleep((int)(integrationTimeInSeconds * 1000.0));

            var ret = this.GetResult("Period", source, ScopeSourceE.None);
            // Max is tested instead of Mean. If any single acquisition has no valid edge, the
            // whole period measurement fails, even when the mean would look plausible.
            if (ret.Max > VFAgDsoConst.LargestExpectedNumber)
            {
                Log.Critical("Period measurement failed. No valid signals were found.");
                throw new ApplicationException("Period measurement failed. No valid signals were found.");
            }

            return ret;
        }

		/// <summary>
        /// Measures the Unit-Interval of a specified scope source tile.
		/// </summary>
		/// <param name="source">scope source tile we want to measure</param>		
        /// <param name="measurementSetup">Setup for the measurement, null if scope front panel settings should be used.</param>
		/// <param name="clockMethod">Method to determine averaged clock period</param>																
		/// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>
		/// <returns>Returns the unit interval measured in seconds or NaN if the measurement fails.</returns>		
        [InstrumentOption("E2681A Jitter Analysis Software or the N5400A/5401A EZJIT+")]
        public double MeasureUnitInterval(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup,
                                          DsoClockMethodE clockMethod, VFScopeClockMethodSetup clockMethodSetup,
                                          double integrationTimeInSeconds)
		{
			this.SetMeasurementParameter(measurementSetup);

			// The clock recovery method must be set before the unit-interval measurement is added,
			// because the result depends on the recovered clock.
			SetClockMethod(clockMethod, clockMethodSetup);

            this.SendCommand(":MEASure:UNITinterval " + source.ToString());
			System.Threading.Thread.Sleep((int)(integrationTimeInSeconds*1000.0));

            // The queried value is returned without any invalid-value check, so the caller must
            // test it.
            return this.QueryDouble("Unit Interval", ":MEASure:UNITinterval? " + source);
		}

		/// <summary>
        /// Measures the Unit-Interval of a specified scope source tile.
		/// In Repeated mode display is cleared before measurement.
		/// </summary>
		/// <param name="source">scope source tile we want to measure</param>																		
		/// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>
		/// <returns>Returns the unit interval measured in seconds or NaN if the measurement fails.</returns>		
        [InstrumentOption("E2681A Jitter Analysis Software or the N5400A/5401A EZJIT+")]
        public double MeasureUnitIntervalRepeated(ScopeSourceE source, double integrationTimeInSeconds)
		{
			this.ClearDisplay();
			System.Threading.Thread.Sleep((int)(integrationTimeInSeconds*1000.0));

			// "Period" is only the label passed to the query.
			return this.QueryDouble("Period", ":MEASure:UNITinterval? " + source);
		}

		/// <summary>
        /// Measures the time interval error on data/clock edges on a specified scope tile.
		/// </summary>
		/// <param name="source">scope tile we want to measure</param>				       
        /// <param name="measurementSetup">Setup for the measurement, null if scope front panel settings should be used.</param>
		/// <param name="clockMethod">Method to determine averaged clock period</param>
		/// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>
		/// <returns>Returns the time interval error measured in seconds or NaN if the measurement fails.</returns>		
        [InstrumentOption("E2681A Jitter Analysis Software, Serial Data Analysis, or the N5400A/5401A")]
        public double MeasureDataTimeIntError(ScopeSourceE source, VFScopeMeasurementSetup measurementSetup,
                                              DsoClockMethodE clockMethod, VFScopeClockMethodSetup clockMethodSetup,
                                              double integrationTimeInSeconds)
		{
			this.SetMeasurementParameter(measurementSetup);
			this.SetClockMethod(clockMethod, clockMethodSetup);

            // Defining TIE in seconds against the recovered clock must come before the repeated
            // path clears the display and reads the result.
            SendCommand(":MEAS:TIEData " + source + ", SECond, CLOCk");

			return MeasureDataTimeIntErrorRepeated(source, integrationTimeInSeconds);
		}

        
		/// <summary>
		/// Configures the TIE Filter on the Oscilloscope
		/// </summary>
		/// <param name="type">High pass or band pass filter depending on measurement type</param>
		/// <param name="startFreq">Minimum frequency for TIE-based measurements</param>
		/// <param name="stopFreq">Maximum frequency for TIE-based measurements</param>
        [InstrumentOption("E2681A Jitter Analysis Software, Serial Data Analysis, or the N5400A/5401A")]
        public void ConfigureTIEFilter(VFTIETypeE type, double startFreq, double stopFreq)
		{
			SendCommand(":MEASure:TIEFilter:TYPE " + type);
			// The start frequency is sent for every type except low-pass, and the stop frequency
			// for every type except high-pass. A band-pass filter therefore gets both.
			if(type != VFTIETypeE.LOWPass)
			{
				SendCommand(":MEASure:TIEFilter:STARt " + startFreq);
			}
			if(type != VFTIETypeE.HIGHpass)
			{
				SendCommand(":MEASure:TIEFilter:STOP " + stopFreq);
			}
		}

		/// <summary>
		/// Enables or disables the TIE filter on the osciloscope.
		/// </summary>
		/// <param name="enabled">Turns the filter on or off</param>
        [InstrumentOption("E2681A Jitter Analysis Software, Serial Data Analysis, or the N5400A/5401A")]
        public void SetTIEFilter(bool enabled)
		{
			SendCommand(":MEASure:TIEFilter:STATe " + enabled.ToScpiString());
		}

		/// <summary>
		/// Measures the time interval error on data/clock edges on a specified scope tile.
		/// In Repeated mode display is cleared before measurement.
		/// </summary>		
		/// <param name="source">Scope tile to be measured.</param>		
		/// <param name="integrationTimeInSeconds">Time the scope should wait until the result is fetched.</param>
		/// <returns>Returns the time interval error measured in seconds or NaN if the measurement fails.</returns>		
        public double MeasureDataTimeIntErrorRepeated(ScopeSourceE source, double integrationTimeInSeconds)
		{
			this.ClearDisplay();
			System.Threading.Thread.Sleep((int)(integrationTimeInSeconds*1000.0));

			var ret = this.GetResult("Data TIE", source, ScopeSourceE.None);

			// Only channels 1 to 4 and functions 1 to 4 are accepted. This check runs after the
			// result has already been fetched, so the sleep and the query happen before an
			// unsupported source is rejected.
			if(source != ScopeSourceE.CHANnel1 && source != ScopeSourceE.CHANnel2 && source != ScopeSourceE.CHANnel3
			   && source != ScopeSourceE.CHANnel4 && source != ScopeSourceE.FUNCtion1 && source != ScopeSourceE.FUNCtion2
                && source != ScopeSourceE.FUNCtion3 && source != ScopeSourceE.FUNCtion4)
			{
				throw new ApplicationException("Scope Source " + source.ToString() + " not supported for TIE error measurement");
			}

			// A ResultState of -1 means the scope produced no result. Any other state goes on to
			// the peak-to-peak calculation.
			if(ret.ResultState == -1)
			{
				Log.Critical("Time interval error measurement failed. No result was found.");
				throw new ApplicationException("Time interval error measurement failed. No result was found.");
			}

			// The returned value is the peak-to-peak TIE, not a mean. For example, a max of 12 ps
			// and a min of -8 ps give 20 ps. Math.Abs keeps the result non-negative even if max
			// and min arrive swapped.
			return Math.Abs(ret.Max - ret.Min);
		}


        #region Measurement Configuration

        /// <summary>
        /// Configures X-95000 and Q/A/Z-90000 scopes in order to perform an automatic measurement that depends on the following scope settings:
        /// :MEASure[:WGRoup]:DEFine[:MEASure] 
        ///			Where: [:WGRoup] font panel settings in Q/A/Z-90000 Scopes 
        ///			Select the type of transition measurement for Skew and Performance parameters.            
        ///			transition: RISE | FALL | TRANsition
        ///			edgenum: 1 to the number of transitions on the acquisition record (limited only by memory). Normally, edgenum is one (1).
        ///			position: ULEFt | URIGht | LLEFt | LRIGht | LCENter | UCENter | MIDDle
        ///
        /// :MEASure:CGRade:DEFine[:MEASure] (90k scope only)
        ///			[edge]                                     
        ///			[hstart[, hstop[, nstart]]]                                            
        ///			[edge] := RISE | FALL | WINDow | EWINdow | TRANsition                     
        ///						
        /// :MEASure:THResholds:DEFine[:MEASure]
        ///			Select the method for defining the high, mid, and low thresholds for threshold-based measurement.
        ///			stype[, vhigh, vmid, vlow][, source]         
        ///			method := PERC | VOLT | NOTC | CURSor 
        ///			VHIGh, VMID, VLOW := If ‘stype’ is PERC, ‘vhigh’, ‘vmid’, and ‘vlow’ define the high, mid, and low thresholds using percent (2.5% resolution). 
        ///			If ‘stype’ is VOLT, ‘vhigh’, ‘vmid’, and ‘vlow’ define the high, mid, and low voltage thresholds using the current vertical scale settings. 
        ///			For all other ‘stype’, ‘vhigh’, ‘vmid’, and ‘vlow’ will be ignored. Default: VMID
        ///			source := NONE | <source> | fabric name | source spec | virtual channel
        ///	
        /// :MEASure:HTResholds:DEFine[:MEASure] (90k scope only)
        ///			Select the definition of upper and lower threshold settings for the high, mid, and low thresholds. 
        ///		    stype[, vhigh, vlow]
        ///			stype := STAN | TOPBase | ABS | HYST | HISTonly
        ///			VHIGh, VLOW := If ‘stype’ is HYST, ‘vhigh’ and ‘vlow’ defines the hysteresis range used on the high and low thresholds. 
        ///			If ‘stype’ is ABS, ‘vhigh’ and ‘vlow’ defines the absolute voltage used on the high and low thresholds. 
        ///			For all other ‘stype’, ‘vhigh’ and ‘vlow’ will be ignored. Default: ABS
        ///
        /// </summary>
        /// <param name="measurementSetup">Configuration for the measurement, will be send to the scope. Null if scope front panel settings should be used.</param>	
        public void SetMeasurementParameter(VFScopeMeasurementSetup measurementSetup)
        {
            // A null setup or a null ParameterList keeps the scope's front-panel settings
            // untouched. Entries in the list are applied in their own order, and types not handled
            // below are skipped.
            if ((measurementSetup != null) && measurementSetup.ParameterList != null)
            {
                System.Text.StringBuilder specificScopeScpiCmd = new System.Text.StringBuilder();
                foreach (DsoMeasParTypeE item in measurementSetup.ParameterList)
                {
                    specificScopeScpiCmd.Clear();

                    switch (item)
                    {
                        case DsoMeasParTypeE.DELTatime:
                            specificScopeScpiCmd.Clear();
                            // 90k scopes use a dedicated delta-definition command. Legacy scopes
                            // take the same values through MEAS:DEF with DELT as the first field.
                            if (Is90kScope)
                            {
                                specificScopeScpiCmd.Append(":MEAS:DELT:DEF "); //Q/X/A/Z Series
                            }
                            else
                            {
                                specificScopeScpiCmd.Append(":MEAS:DEF DELT, "); //legacy oscilloscopes
                            }
                            specificScopeScpiCmd.Append(measurementSetup.GetSCPIforTransitions(measurementSetup.StartEdgeDirection));
                            specificScopeScpiCmd.Append(", " + measurementSetup.StartEdgeNumber);
                            specificScopeScpiCmd.Append(", MIDD");
                            specificScopeScpiCmd.Append(", " + measurementSetup.GetSCPIforTransitions(measurementSetup.StopEdgeDirection));
                            specificScopeScpiCmd.Append(", " + measurementSetup.StopEdgeNumber);
                            specificScopeScpiCmd.Append(", MIDD");
                            SendCommand(specificScopeScpiCmd.ToString());

                            // continue and break behave the same at the end of each case here,
                            // because nothing follows the switch inside the loop.
                            continue;
                        case DsoMeasParTypeE.EWINdow:
                            specificScopeScpiCmd.Clear();
                            if (Is90kScope)
                            {
                                specificScopeScpiCmd.Append(":MEAS:CGR:EWIN "); //Q/X/A/Z Series
                            }
                            else
                            {
                                specificScopeScpiCmd.Append(":MEAS:DEF EWIN, "); //legacy oscilloscopes
                            }
                            // Window start, stop and the number of hits before start are sent in
                            // that order and must stay in that order.
                            specificScopeScpiCmd.Append(measurementSetup.HorizontalStartingPoint);
                            specificScopeScpiCmd.Append(", " + measurementSetup.HorizontalStoppingPoint);
                            specificScopeScpiCmd.Append(", " + measurementSetup.NumberOfHitsBeforeStart);
                            SendCommand(specificScopeScpiCmd.ToString());
                            continue;
                        case DsoMeasParTypeE.THResholds:
                            specificScopeScpiCmd.Clear();
                            if (Is90kScope) //Q/X/Z/A Series
                            {
                                if (measurementSetup.ThresholdRelative)
                                {
                                    // For relative thresholds on 90k scopes, the top-base method
                                    // is set first and the percentage method and values follow.
                                    // The absolute branch leaves the top-base method unchanged.
                                    SetMeasurementThresholdTopBaseMethod(measurementSetup);
                                    // On 90k scopes the method must be chosen before its values
                                    // are sent, because the PERC or ABS values belong to that
                                    // method.
                                    SendCommand(":MEAS:THR:METH " + measurementSetup.Source + ", PERC");
                                    specificScopeScpiCmd.Append(":MEAS:THR:PERC ");
                                    specificScopeScpiCmd.Append(measurementSetup.Source);
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdUpperPercentage);
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdMiddlePercentage);
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdLowerPercentage);
                                }
                                else
                                {
                                    SendCommand(":MEAS:THR:METH " + measurementSetup.Source + ", ABS");
                                    specificScopeScpiCmd.Append(":MEAS:THR:ABS ");
                                    specificScopeScpiCmd.Append(measurementSetup.Source);
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture));
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdMiddleVoltage.ToString(CultureInfo.InvariantCulture));
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture));
                                }
                            }
                            else //legacy oscilloscopes
                            {
                                // Legacy scopes take the method, the three thresholds and the
                                // source in one command. The source comes last here, whereas on
                                // 90k scopes it comes first.
                                specificScopeScpiCmd.Append(":MEAS:DEF THR");
                                if (measurementSetup.ThresholdRelative)
                                {
                                    specificScopeScpiCmd.Append(", PERC");
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdUpperPercentage);
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdMiddlePercentage);
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdLowerPercentage);
                                }
                                else
                                {
                                    specificScopeScpiCmd.Append(", VOLT");
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture));
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdMiddleVoltage.ToString(CultureInfo.InvariantCulture));
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture));
                                }
                                specificScopeScpiCmd.Append(", " + measurementSetup.Source);
                            }

                            SendCommand(specificScopeScpiCmd.ToString());
                            continue;

                        case DsoMeasParTypeE.TOPBase:
                            specificScopeScpiCmd.Clear();
                            if (Is90kScope) //Q/X/Z/A Series
                            {
                                // The 90k and legacy scopes need different top-base commands, so
                                // each branch calls its own helper.
                                SetMeasurementThresholdTopBaseMethod(measurementSetup);
                            }
                            else
                            {
                                SetMeasurementThresholdTopBaseMethodLegacy(measurementSetup);
                            }
                            continue;
                        case DsoMeasParTypeE.HYSTeresis:
                            specificScopeScpiCmd.Clear();
                            if (Is90kScope) //Q/X/Z/A Series
                            {
                                // On 90k scopes, hysteresis is selected as the threshold method
                                // first, and the range and level are then sent in that order.
                                specificScopeScpiCmd.Append(":MEAS:THR:METH ");
                                specificScopeScpiCmd.Append(measurementSetup.Source);
                                specificScopeScpiCmd.Append(", HYST");
                                SendCommand(specificScopeScpiCmd.ToString());
                                specificScopeScpiCmd.Clear();
                                specificScopeScpiCmd.Append(":MEAS:THR:HYST ");
                                specificScopeScpiCmd.Append(measurementSetup.Source);
                                specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdHysteresisRange.ToString(CultureInfo.InvariantCulture));
                                specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdHysteresisLevel.ToString(CultureInfo.InvariantCulture));
                            }
                            else //legacy oscilloscopes
                            {
                                specificScopeScpiCmd.Append(":MEAS:DEF THR,VOLT");
                                // Legacy scopes have no hysteresis command, so the window is sent
                                // as three absolute voltages centered on the level. For example, a
                                // level of 0.2 V and a range of 0.05 V send 0.25, 0.2 and 0.15.
                                specificScopeScpiCmd.Append("," + (measurementSetup.ThresholdHysteresisLevel + measurementSetup.ThresholdHysteresisRange).ToString(CultureInfo.InvariantCulture));
                                specificScopeScpiCmd.Append("," + measurementSetup.ThresholdHysteresisLevel.ToString(CultureInfo.InvariantCulture));
                                specificScopeScpiCmd.Append("," + (measurementSetup.ThresholdHysteresisLevel - measurementSetup.ThresholdHysteresisRange).ToString(CultureInfo.InvariantCulture));
                                specificScopeScpiCmd.Append("," + measurementSetup.Source);
                            }
                            SendCommand(specificScopeScpiCmd.ToString());
                            continue;
                        case DsoMeasParTypeE.All:
                            specificScopeScpiCmd.Clear();
                            if (Is90kScope) //Q/X/Z/A Series
                            {
                                // Eye opening sends the edge definition, the horizontal window and
                                // the thresholds in one go. The top-base method goes last, after
                                // the threshold values.
                                SendCommand(":MEAS:DELT:DEF " + measurementSetup.GetSCPIforTransitions(measurementSetup.StartEdgeDirection)
                                        + ", " + measurementSetup.StartEdgeNumber + ", MIDD, "
                                        + measurementSetup.GetSCPIforTransitions(measurementSetup.StopEdgeDirection)
                                        + ", " + measurementSetup.StopEdgeNumber + ", MIDD");

                                // The window values follow in the order the EWINdow case sends
                                // them.
                                SendCommand(":MEAS:CGR:EWIN " + measurementSetup.HorizontalStartingPoint + ", " + measurementSetup.HorizontalStoppingPoint + ", " + measurementSetup.NumberOfHitsBeforeStart);
                                if (measurementSetup.ThresholdRelative)
                                {
                                    SendCommand(":MEAS:THR:METH " + measurementSetup.Source + ", PERC");
                                    specificScopeScpiCmd.Append(":MEAS:THR:PERC ");
                                    specificScopeScpiCmd.Append(measurementSetup.Source);
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdUpperPercentage);
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdMiddlePercentage);
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdLowerPercentage);
                                }
                                else
                                {
                                    SendCommand(":MEAS:THR:METH " + measurementSetup.Source + ", ABS");
                                    specificScopeScpiCmd.Append(":MEAS:THR:ABS ");
                                    specificScopeScpiCmd.Append(measurementSetup.Source);
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture));
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdMiddleVoltage.ToString(CultureInfo.InvariantCulture));
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture));
                                }
                                SendCommand(specificScopeScpiCmd.ToString());
                                SetMeasurementThresholdTopBaseMethod(measurementSetup);

                            }
                            else //legacy oscilloscopes
                            {
                                // As in the TransitionMeasurement case, this legacy delta
                                // definition has a MIDD position after each edge.
                                SendCommand(":MEAS:DEF DELT, " + measurementSetup.GetSCPIforTransitions(measurementSetup.StartEdgeDirection)
                                                            + ", " + measurementSetup.StartEdgeNumber + ", MIDD, "
                                                            + measurementSetup.GetSCPIforTransitions(measurementSetup.StopEdgeDirection)
                                                            + ", " + measurementSetup.StopEdgeNumber + ", MIDD");

                                SendCommand(":MEAS:DEF EWIN, " + measurementSetup.HorizontalStartingPoint + ", " + measurementSetup.HorizontalStoppingPoint + ", " + measurementSetup.NumberOfHitsBeforeStart);

                                specificScopeScpiCmd.Append(":MEAS:DEF THR");
                                if (measurementSetup.ThresholdRelative)
                                {
                                    specificScopeScpiCmd.Append(", PERC");
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdUpperPercentage);
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdMiddlePercentage);
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdLowerPercentage);
                                }
                                else
                                {
                                    specificScopeScpiCmd.Append(", VOLT");
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture));
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdMiddleVoltage.ToString(CultureInfo.InvariantCulture));
                                    specificScopeScpiCmd.Append(", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture));
                                }
                                specificScopeScpiCmd.Append(", " + measurementSetup.Source);

                                SendCommand(specificScopeScpiCmd.ToString());

                                SetMeasurementThresholdTopBaseMethodLegacy(measurementSetup);
                            }
                            continue;
                        default:
                            continue;
                    } //end switch

                } //end foreach

                // This 500 ms pause only happens when a setup with a parameter list was given. A
                // null setup or a null list sends nothing and returns at once.
                System.Threading.Thread.Sleep(500);
            } //end if
        }

        /// <summary>
        /// Sets the method used to quantify the TopBase status.
        /// </summary>
        /// <param name="measurementSetup">Measurement setup holding the top-base method, source and threshold voltages.</param>
        private void SetMeasurementThresholdTopBaseMethod(VFScopeMeasurementSetup measurementSetup)
        {
            // Any method not listed leaves the top-base setting on the scope as it is.
            switch (measurementSetup.ThresholdMethod)
            {
                case ThresholdMethodE.Standard:
                    SendCommand(":MEAS:THR:TOPB:METH " + measurementSetup.Source + ", STAN");
                    break;
                case ThresholdMethodE.Histogram:
                    SendCommand(":MEAS:THR:TOPB:METH " + measurementSetup.Source + ", HISTONLY");
                    break;
                case ThresholdMethodE.Custom:
                    SendCommand(":MEAS:THR:TOPB:METH " + measurementSetup.Source + ", ABS");
                    // The threshold upper and lower voltages are reused as the absolute top and
                    // base levels. Changing them also changes the top-base definition.
                    SendCommand(":MEAS:THR:TOPB:ABS " + measurementSetup.Source + ", " + measurementSetup.ThresholdUpperVoltage.ToString(CultureInfo.InvariantCulture) + ", " + measurementSetup.ThresholdLowerVoltage.ToString(CultureInfo.InvariantCulture));
                    break;
                default:
                    break;
            }
        }
        #endregion Measurement Configuration

    }
}
