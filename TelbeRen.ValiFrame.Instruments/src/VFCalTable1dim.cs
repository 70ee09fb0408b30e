/*
 * Stores a one-dimensional calibration table as paired X and Y arrays, together with a header of
 * size, DAC-limit and temperature fields. It keeps a second pair of "initial" arrays that act as
 * the reference snapshot. FromString/ToString and ImportFromTextFile/ExportToTextFile move the
 * table to and from a comma-separated string and a labelled text file, and each encodes Y
 * according to TableType. Set, Insert and Append first validate Y with CheckRange, then validate
 * both arrays with CheckMonotony. The interpolation and min/max lookups read only the initial
 * arrays, so an import or CopyToInitialCalTable must fill them first.
 */
using System;
using System.IO;
using System.Text;

using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Logging;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Calibrate table with one dependent value
    /// </summary>
    public class VFCalTable1dim : VFCalTable
    {
        //----------------------------------------------------------------------
        // Data members
        //----------------------------------------------------------------------

        private VFInteger m_maxSize = new VFInteger("Max Size", 0);
        /// <summary>
        /// Header value carried through both serializations unchanged; nothing in this class
        /// computes with it.
        /// </summary>
        private VFInteger m_tempCoeffPar = new VFInteger("Temperature Coefficient Parameter", 0);
        /// <summary>
        /// Limit used by CheckRange: for DAC_CAL1 and DAC_CAL1_UINT16 it is a direct upper bound on
        /// Y, for DAC_CAL1_UINT32 it is a bit width, so 12 allows Y up to 4095. With the default of
        /// 0, any positive Y is rejected for these types.
        /// </summary>
        private VFInteger m_maxDAC = new VFInteger("Max DAC", 0);
        /// <summary>
        /// Temperature, relative and absolute coefficients are stored and exported as header values
        /// only; ToString narrows them to float.
        /// </summary>
        private VFNumber m_temperature = new VFNumber("Temperature", 0);
        private VFNumber m_tempCoeffRel = new VFNumber("Relative Temperature Coefficient", 0);
        private VFNumber m_tempCoeffAbs = new VFNumber("Absolute Temperature Coefficient", 0);
        /// <summary>
        /// Working X values; index i in m_x pairs with index i in m_y, and every mutator here
        /// changes both arrays together so their lengths stay equal, which Count and Get rely on.
        /// </summary>
        protected VFNumberArray1D m_x = new VFNumberArray1D("X");
        protected VFNumberArray1D m_y = new VFNumberArray1D("Y");
        /// <summary>
        /// Reference snapshot filled by the importers and CopyToInitialCalTable; Clear, Set,
        /// Insert, Append and RemoveAt never touch these two arrays.
        /// </summary>
        protected VFNumberArray1D m_xInitial = new VFNumberArray1D("Initial X");
        protected VFNumberArray1D m_yInitial = new VFNumberArray1D("Initial Y");
        /// <summary>
        /// By default X must show increasing monotony for any table with more than one point, while
        /// Y is not checked at all.
        /// </summary>
        private VFInteger m_monotonyX = new VFInteger("X Monotony", (int)MonotonyType.Increasing);
        private VFInteger m_monotonyY = new VFInteger("Y Monotony", (int)MonotonyType.None);

        //----------------------------------------------------------------------
        // Constructors
        //----------------------------------------------------------------------

        #region Constructors

        /// <summary>
        /// Initializes the object with a default name.
        /// </summary>
        /// <param name="externalCalTableName">the external calibration table name.</param>
        public VFCalTable1dim(string externalCalTableName) : base(externalCalTableName)
        {
            // Starts every new table as FLOAT_CAL1; FromString and ImportFromTextFile overwrite
            // TableType with the value read from the input.
            SetupTableType();
        }

        /// <summary>
        /// Initializes the object with a default name and a reference to an
        /// instrument manager.
        /// </summary>
        /// <param name="externalCalTableName">the external calibration table name.</param>
        /// <param name="instrumentManager">reference to an instrument manager.</param>
        public VFCalTable1dim(string externalCalTableName, VFInstrumentManager instrumentManager) :
            base(externalCalTableName, instrumentManager)
        {
            SetupTableType();
        }
        
        /// <summary>
        /// Shared by both constructors so they set the same default type.
        /// </summary>
        private void SetupTableType()
        {
            TableType = CalTableType.FLOAT_CAL1;
        }
        
        #endregion

        //----------------------------------------------------------------------
        // Properties
        //----------------------------------------------------------------------

        #region Properties

        /// <summary>
        /// Maximum size of the cal table.
        /// </summary>
        public int MaxSize
        {
            get
            {
                return m_maxSize.Value;
            }
            set
            {
                m_maxSize.Value = value;
            }
        }

        /// <summary>
        /// Temperature coefficient parameter.
        /// </summary>
        public int TempCoeffPar
        {
            get
            {
                return m_tempCoeffPar.Value;
            }
            set
            {
                m_tempCoeffPar.Value = value;
            }
        }

        /// <summary>
        /// Maximum DAC value.
        /// </summary>
        public int MaxDAC
        {
            get
            {
                return m_maxDAC.Value;
            }
            set
            {
                m_maxDAC.Value = value;
            }
        }

        /// <summary>
        /// Temperature at calibration.
        /// </summary>
        public double Temperature
        {
            get
            {
                return m_temperature.Value;
            }
            set
            {
                m_temperature.Value = value;
            }
        }

        /// <summary>
        /// Relative temperature coefficient.
        /// </summary>
        public double TempCoeffRel
        {
            get
            {
                return m_tempCoeffRel.Value;
            }
            set
            {
                m_tempCoeffRel.Value = value;
            }
        }

        /// <summary>
        /// Absolute temperature coefficient.
        /// </summary>
        public double TempCoeffAbs
        {
            get
            {
                return m_tempCoeffAbs.Value;
            }
            set
            {
                m_tempCoeffAbs.Value = value;
            }
        }

        #endregion

        //----------------------------------------------------------------------
        // Methods
        //----------------------------------------------------------------------

        #region Public general methods

        // Import from string
        public override bool FromString(string str)
        {
            #region Read

            // Everything from clearing to the monotony check runs inside one try, so any exception
            // ends in a logged false; the table then keeps whatever was read before the failure.
            try
            {
                // Clears working data, initial data and parameters so that the imported table
                // fully replaces the old one instead of being appended to it.
                Clear();
                ClearInitial();
                ClearParameters();

                // Read data
                string[] strings = GetEntries(str);

                // Check for a version2 cal table
                bool version1 = true;
                int versionOffset = 0;
                // A leading "version2" entry marks the layout that carries a timestamp after the
                // header; versionOffset shifts every header index by one, so the name moves from
                // entry 0 to entry 1.
                if (strings[0] == "version2")
                {
                    version1 = false;
                    versionOffset = 1;
                }

                // The same entry supplies both the internal and the external name.
                InternalCalTableName = CalTableStringToString(strings[0 + versionOffset]);
                ExternalCalTableName = CalTableStringToString(strings[0 + versionOffset]);
                TableType = (CalTableType)CalTableHexToInt(strings[1 + versionOffset]);

                CalTableBasicType type = GetCalTableBasicType(TableType);
                // Only types that GetCalTableBasicType maps to the one-dimensional basic type are
                // accepted; the type is set before this check, so it stays changed even on
                // rejection.
                if (type != CalTableBasicType.CalTable1dim)
                {
                    VFLogger.Instance.Critical("Cal table type \"" + TableType.ToString() +
                        "\" not supported");

                    return false;
                }

                Reserved = CalTableHexToInt(strings[2 + versionOffset]);
                MaxSize = CalTableHexToInt(strings[3 + versionOffset]);
                // usedSize sets how many X and Y entries follow; it is not compared with MaxSize
                // or with the number of entries, and an index past the end throws and is caught
                // below.
                int usedSize = CalTableHexToInt(strings[4 + versionOffset]);
                TempCoeffPar = CalTableHexToInt(strings[5 + versionOffset]);
                MaxDAC = CalTableHexToInt(strings[6 + versionOffset]);
                Temperature = CalTableFloatToDouble(strings[7 + versionOffset]);
                TempCoeffRel = CalTableFloatToDouble(strings[8 + versionOffset]);
                TempCoeffAbs = CalTableFloatToDouble(strings[9 + versionOffset]);

                int firstData;
                // Version 1 data follows the ten header entries directly, at entry 10. Version 2
                // reads the timestamp at entry 11 and starts data at entry 12.
                if (version1)
                {
                    firstData = 10 + versionOffset;
                }
                else
                {
                    TimeStamp = CalTableStringToDateTime(strings[10 + versionOffset]);
                    firstData = 11 + versionOffset;
                }

                // The data is an X block followed by a Y block, each usedSize long. Example:
                // version2 with usedSize 3 gives X at 12..14, Y at 15..17 and parameters from 18.
                int firstParameter = firstData + 2 * usedSize;

                // Each X goes into both the working and the initial array, so a freshly imported
                // table starts with its snapshot equal to its data.
                for (int i = firstData; i < (firstParameter - usedSize); i++)
                {
                    double val = CalTableFloatToDouble(strings[i]);
                    m_x.Add(val);
                    m_xInitial.Add(val);
                }

                for (int i = firstParameter - usedSize; i < firstParameter; i++)
                {
                    // The -99 placeholder is overwritten in every handled case; unhandled types
                    // return before it is added.
                    double val = -99;
                    switch (TableType)
                    {
                        // DAC_CAL1 Y values are hex integers, FLOAT_CAL1 Y values are floats and
                        // the 32-bit DAC type is unsigned hex; the same mapping is used in
                        // ToString and ExportToTextFile and must stay in step with them.
                        case CalTableType.DAC_CAL1:
                            val = CalTableHexToInt(strings[i]);
                            break;
                        case CalTableType.FLOAT_CAL1:
                            val = CalTableFloatToDouble(strings[i]);
                            break;
                        case CalTableType.DAC_CAL1_UINT32:
                            val = CalTableHexToUnsignedInt(strings[i]);
                            break;
                        default:
                            VFLogger.Instance.Critical("Cal table type \"" + TableType.ToString() +
                                "\" not yet implemented");

                            return false;
                    }
                    m_y.Add(val);
                    m_yInitial.Add(val);
                }

                // Every remaining entry is handed to ImportLineToParameter; the string's format
                // places the name:value parameters after the data.
                for (int i = firstParameter; i < strings.Length; i++)
                {
                    ImportLineToParameter(strings[i]);
                }

                // Only monotony is checked after import; Y values are not passed through
                // CheckRange here, unlike in ToString.
                if (!CheckMonotony())
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Logs both the exception and the full input string, so the text of any rejected
                // table appears in the log.
                VFLogger.Instance.Critical(ex);
                VFLogger.Instance.Critical("Could not initialize cal table from string \"" + str + "\"");
                return false;
            }

            #endregion

            return true;
        }

        // Export to string
        public override string ToString()
        {
            #region Export

            // An empty table only triggers a warning and is still exported with a used size of 0.
            if (Count < 1)
            {
                VFLogger.Instance.Warning("Cal table does not contain any elements");
            }

            // Callers must handle null, which signals a monotony or range failure rather than an
            // empty table.
            if (!CheckMonotony())
            {
                return null;
            }

            StringBuilder str = new StringBuilder();
            // Always writes the version2 layout. Integer fields are lowercase hex with a #H prefix
            // and a u suffix, and temperatures are cast to float with an f suffix. Count goes out
            // as the used size, which is how FromString finds the data blocks.
            str.AppendFormat("(version2,\"{0}\",#H{1:x}u,#H{2:x}u,#H{3:x}u,#H{4:x}u,#H{5:x}u,#H{6:x}u,{7}f,{8}f,{9}f",
                InternalCalTableName, (int)TableType, Reserved, MaxSize, Count,
                TempCoeffPar, MaxDAC, (float)Temperature, (float)TempCoeffRel,
                (float)TempCoeffAbs);
            // The timestamp takes the position FromString reads with CalTableStringToDateTime,
            // between the header and the X block.
            str.Append(string.Format(",{0}", TimeStamp));
            // All X values come first and all Y values second, matching the two blocks FromString
            // reads; X values are narrowed to float.
            for (int i = 0; i < Count; i++)
            {
                str.AppendFormat(",{0}f", (float)m_x[i]);
            }

            for (int i = 0; i < Count; i++)
            {
                // Each Y is range-checked during export; one value outside the range discards the
                // whole string and returns null.
                if (!CheckRange(m_y[i]))
                {
                    return null;
                } 
                
                // The Y encoding per type must match the decoding switch in FromString. Any other
                // type, including DAC_CAL1_UINT16, which CheckRange handles, ends the export with
                // null.
                switch (TableType)
                {
                    case CalTableType.DAC_CAL1:
                        // DAC_CAL1 Y values pass through VFMath.DoubleToInt and are written in the
                        // same #H hex form that FromString reads with CalTableHexToInt.
                        str.AppendFormat(",#H{0:x}u", VFMath.DoubleToInt((m_y[i])));
                        break;
                    case CalTableType.FLOAT_CAL1:
                        str.AppendFormat(",{0}f", (float)m_y[i]);
                        break;
                    case CalTableType.DAC_CAL1_UINT32:
                        str.AppendFormat(",#H{0:x}u", VFMath.DoubleToUnsignedInt(m_y[i]));
                        break;
                    default:
                        VFLogger.Instance.Critical("Cal table type \"" + TableType.ToString() +
                            "\" not yet implemented");

                        return null;
                }
            }

            // Parameters follow the Y block as name:value entries, and the closing parenthesis
            // comes only after them.
            foreach (VFString parameter in m_ParameterList)
            {
                str.Append("," + parameter.Name + ":" + parameter.Value);
            }

            str.Append(")");

            #endregion

            return str.ToString();
        }

        // Export to text file
        public override bool ExportToTextFile(string fileName)
        {
            try
            {
                #region Write

                // Opening the writer this way replaces any existing file with the same name.
                StreamWriter sw = new StreamWriter(fileName);

                // Write file header
                DateTime time = DateTime.Now;
                // The export time goes into the file and into TimeStamp at once, so exporting
                // changes the object's TimeStamp even if a later step fails.
                sw.WriteLine(time.ToString());
                TimeStamp = time;
                // Header lines alternate between a label and a value. ImportFromTextFile skips the
                // labels by position without reading them, so the order here and the reader's
                // sequence of ReadLine calls must change together.
                sw.WriteLine("External cal table name:");
                sw.WriteLine(ExternalCalTableName);
                sw.WriteLine("External cal table number:");
                sw.WriteLine(ExternalCalTableNumber);
                sw.WriteLine("Internal cal table name:");
                sw.WriteLine(InternalCalTableName);
                sw.WriteLine("");
                sw.WriteLine("ID:");
                // The ID line has the form number ("name"). The importer parses only its first two
                // characters, so "12 (\"...\")" reads back as 12.
                sw.WriteLine(string.Format("{0} (\"{1}\")", (int)TableType, TableType.ToString()));
                sw.WriteLine("Reserved value:");
                sw.WriteLine(Reserved);
                sw.WriteLine("Max size:");
                sw.WriteLine(MaxSize);
                sw.WriteLine("Used size:");
                sw.WriteLine(Count);
                sw.WriteLine("Temperature coefficient parameter:");
                sw.WriteLine(TempCoeffPar);
                // Despite its label, this pair holds MaxDAC, and the importer reads this position
                // into MaxDAC.
                sw.WriteLine("Reserved:");
                sw.WriteLine(MaxDAC);
                sw.WriteLine("Temperature at calibration:");
                sw.WriteLine(Temperature);
                sw.WriteLine("Relative temperature coefficient:");
                sw.WriteLine(TempCoeffRel);
                sw.WriteLine("Absolute temperature coefficient:");
                sw.WriteLine(TempCoeffAbs);
                sw.WriteLine("");

                // Write cal table data
                sw.WriteLine("Values:");
                // Each value line is "x, y" with one comma, which is what the importer splits on;
                // DAC types write Y as converted integers and FLOAT_CAL1 writes the raw double.
                for (int i = 0; i < Count; i++)
                {
                    // The same range rule as ToString applies, and a failure returns false.
                    if (!CheckRange(m_y[i]))
                    {
                        return false;
                    } 
                    
                    switch (TableType)
                    {
                        case CalTableType.DAC_CAL1:
                            sw.WriteLine(string.Format("{0}, {1}", m_x[i], VFMath.DoubleToInt(m_y[i])));
                            break;
                        case CalTableType.FLOAT_CAL1:
                            sw.WriteLine(string.Format("{0}, {1}", m_x[i], m_y[i]));
                            break;
                        case CalTableType.DAC_CAL1_UINT32:
                            sw.WriteLine(string.Format("{0}, {1}", m_x[i], VFMath.DoubleToUnsignedInt(m_y[i])));
                            break;
                        default:
                            VFLogger.Instance.Critical("Cal table type \"" + TableType.ToString() +
                                "\" not yet implemented");
    
                            return false;
                    }
                }
               
                // Write parameters
                sw.WriteLine("");
                // The importer looks for this marker two lines after the last value line, past the
                // blank line written just above.
                sw.WriteLine("Parameters:");

                foreach (VFString parameter in m_ParameterList)
                {
                    // Parameters are written as "name: value", with a space that the string export
                    // does not use.
                    sw.WriteLine(parameter.Name + ": " + parameter.Value);
                }

                // Close the file
                sw.Close();

                // Runs only after the writer is closed, so it acts on the complete file.
                VFFileSystem.ChangeFileRightsToEveryone(fileName);

                #endregion
            }
            catch (Exception ex)
            {
                VFLogger.Instance.Critical(ex);
                VFLogger.Instance.Critical("Could not export cal table to text file \"" + fileName + "\"");
                return false;
            }

            return true;
        }

        // Import from text file
        public override bool ImportFromTextFile(string fileName)
        {
            // These clears run before the try, so the old contents are gone even if the file
            // cannot be opened.
            Clear();
            ClearInitial();
            ClearParameters();

            try
            {
                #region Read

                StreamReader sr = new StreamReader(fileName);

                // Read file header
                string line = sr.ReadLine();
                DateTime time;
                // The first line is the export time; if it does not parse as a date, the file's
                // last write time is used instead.
                if (DateTime.TryParse(line, out time))
                {
                    TimeStamp = time;
                }
                else
                {
                    TimeStamp = (new FileInfo(fileName)).LastWriteTime;
                }
                // The first read skips the "External cal table name:" label and the second reads
                // the value, which is assigned to Name.
                line = sr.ReadLine();
                line = sr.ReadLine();
                Name = line;
                line = sr.ReadLine();
                line = sr.ReadLine();
                // The number written by the exporter is parsed back as a 64-bit integer.
                ExternalCalTableNumber = Convert.ToInt64(line);
                line = sr.ReadLine();
                line = sr.ReadLine();
                InternalCalTableName = line;
                // Three reads: the blank line after the internal name, the "ID:" label, then the
                // ID value line.
                line = sr.ReadLine();
                line = sr.ReadLine();
                line = sr.ReadLine();
                // Only the first two characters are parsed; a one-digit ID such as "5 (" still
                // parses because trailing whitespace is allowed.
                TableType = (CalTableType)Convert.ToInt32(line.Substring(0, 2));
                CalTableBasicType type = GetCalTableBasicType(TableType);
                if (type != CalTableBasicType.CalTable1dim)
                {
                    VFLogger.Instance.Critical("Cal table type \"" + TableType.ToString() +
                        "\" not supported");

                    return false;
                }
                // Each following pair of reads skips a label and reads its value, in exactly the
                // order ExportToTextFile writes them.
                line = sr.ReadLine();
                line = sr.ReadLine();
                Reserved = Convert.ToInt32(line); 
                line = sr.ReadLine();
                line = sr.ReadLine();
                MaxSize = Convert.ToInt32(line);
                line = sr.ReadLine();
                line = sr.ReadLine();
                // usedSize decides how many value lines are read; any mismatch with the actual
                // number of lines shifts or breaks the parameter section that follows.
                int usedSize = Convert.ToInt32(line);
                line = sr.ReadLine();
                line = sr.ReadLine();
                TempCoeffPar = Convert.ToInt32(line);
                line = sr.ReadLine();
                line = sr.ReadLine();
                MaxDAC = Convert.ToInt32(line);
                line = sr.ReadLine();
                line = sr.ReadLine();
                Temperature = Convert.ToDouble(line);
                line = sr.ReadLine();
                line = sr.ReadLine();
                TempCoeffRel = Convert.ToDouble(line);
                line = sr.ReadLine();
                line = sr.ReadLine();
                TempCoeffAbs = Convert.ToDouble(line);
                // Skips the blank line and the "Values:" label before the data lines.
                line = sr.ReadLine();
                line = sr.ReadLine();

                for (int i = 0; i < usedSize; i++)
                {
                    line = sr.ReadLine();
                    // Each line is split at its first comma; a line without a comma ends the
                    // import with false, and a missing line throws and is caught below.
                    int pos = line.IndexOf(',');
                    if (pos < 0)
                    {
                        return false;
                    }
                    double xVal = Convert.ToDouble(line.Substring(0, pos));
                    m_x.Add(xVal);
                    m_xInitial.Add(xVal);
                    // Y is read as a plain double whatever the table type, and it is neither
                    // converted nor range-checked here.
                    double yVal = Convert.ToDouble(line.Substring(pos + 1, line.Length - pos - 1));
                    m_y.Add(yVal);
                    m_yInitial.Add(yVal);
                }

                // Skips the blank line, then reads the line that should be "Parameters:"; if that
                // marker is absent, everything after it is ignored.
                line = sr.ReadLine();
                line = sr.ReadLine();
                if ((line != null) && line.Contains("Parameters:"))
                {
                    // Every remaining line, including blank ones, is handed to
                    // ImportLineToParameter.
                    while (!sr.EndOfStream)
                    {
                        line = sr.ReadLine();

                        ImportLineToParameter(line);
                    }
                }

                sr.Close();

                if (!CheckMonotony())
                {
                    return false;
                }

                #endregion
            }
            catch (Exception ex)
            {
                VFLogger.Instance.Critical(ex);
                VFLogger.Instance.Critical("Could not import cal table from text file \"" + fileName + "\"");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets a virtual measurement and setpoint at the specified index in
        /// the calibration table.
        /// </summary>
        /// <param name="i">Index</param>
        /// <param name="x">X value</param>
        /// <param name="y">Y value</param>
        /// <returns>Ok/Error</returns>
        public bool Get(int i, out double x, out double y)
        {
            // The outputs are -99 whenever the method returns false.
            x = -99;
            y = -99;

            // CheckIndex logs a critical message for an index outside 0..Count-1.
            if (!CheckIndex(i))
            {
                return false;
            }
            
            x = m_x[i];
            y = m_y[i];
            return true;
        }

        /// <summary>
        /// Returns all elements of the table as double arrays.
        /// </summary>
        /// <param name="x">X array</param>
        /// <param name="y">Y array</param>
        /// <returns>Ok/Error</returns>
        public bool Get(out double[] x, out double[] y)
        {
            // An empty table gives null arrays and false, never empty arrays.
            if ((m_x.Count == 0) || (m_y.Count == 0))
            {
                x = null;
                y = null;
                return false;
            }

            // Both arrays are filled from one loop over m_x.Count, which works only because m_x
            // and m_y always have the same length.
            x = new double[m_x.Count];
            y = new double[m_y.Count];

            // Compute values
            for (int i = 0; i < m_x.Count; i++)
            {
                x[i] = m_x[i];
                y[i] = m_y[i];
            }

            return true;
        }
        
        /// <summary>
        /// Gets the initial measurement and y value at the specified index in
        /// the calibration table.
        /// </summary>
        /// <param name="i">Index</param>
        /// <param name="x">Measurement</param>
        /// <param name="y">Setpoint</param>
        /// <returns>Ok/Error</returns>
        public bool GetInitial(int i, out double x, out double y)
        {
            // Same contract as Get(i, ...), but applied to the initial snapshot and checked
            // against CountInitial.
            x = -99;
            y = -99;
            
            if (!CheckInitialIndex(i))
            {
                return false;
            }
            
            x = m_xInitial[i];
            y = m_yInitial[i];
            return true;
        }

        /// <summary>
        /// Gets the initial setpoint at the given measurement. Performs
        /// linear interpolation if the measurement is not available.
        /// </summary>
        /// <param name="x">Measurement</param>
        /// <param name="y">Y-axis setpoint</param>
        /// <returns>OK/Error</returns>
        public bool GetInitialY(double x, out double y)
        {
            y = -99;

            // A single-point snapshot cannot be interpolated, so its one Y is returned for every
            // x.
            if (CountInitial == 1)
            {
                y = m_yInitial[0];
                return true;
            }

            int index1, index2;
            // FindNextNeighbors picks two indices in the initial X array around x; their X and Y
            // values are then passed to LinearInterpolation as the two end points, with x as the
            // position.
            if (!VFMath.FindNextNeighbors(x, (double[])m_xInitial.Value.ToArray(typeof(double)), out index1, out index2))
            {
                return false;
            }

            if (!VFMath.LinearInterpolation(m_xInitial[index1], m_xInitial[index2], x, m_yInitial[index1], m_yInitial[index2], out y))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the initial setpoint at the given measurement. Performs
        /// linear interpolation if the measurement is not available.
        /// </summary>
        /// <param name="y">Measurement</param>
        /// <param name="x">X-axis setpoint</param>
        /// <returns>OK/Error</returns>
        public bool GetInitialX(double y, out double x)
        {
            // Reverse lookup: the neighbours are found in the initial Y array and X is
            // interpolated from them. Unlike GetInitialY, a single-point snapshot gets no special
            // case.
            x = -99;

            int index1, index2;
            if (!VFMath.FindNextNeighbors(y, (double[])m_yInitial.Value.ToArray(typeof(double)), out index1, out index2))
            {
                return false;
            }

            if (!VFMath.LinearInterpolation(m_yInitial[index1], m_yInitial[index2], y, m_xInitial[index1], m_xInitial[index2], out x))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets a new measurement and y value at the specified index in the
        /// calibration table.
        /// </summary>
        /// <param name="i">Index</param>
        /// <param name="x">Measurement</param>
        /// <param name="y">Y-axis setpoint</param>
        /// <returns>Ok/Error</returns>
        public bool Set(int i, double x, double y)
        {
            // Index and Y range are checked before anything is written, so a failure in either
            // leaves the table untouched.
            if (!CheckIndex(i))
            {
                return false;
            }

            if (!CheckRange(y))
            {
                return false;
            }

            // Monotony is checked only after the write, so a false return from this check leaves
            // the new pair in the table.
            m_x[i] = x;
            m_y[i] = y;

            if (!CheckMonotony())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inserts a new measurement and y value in the
        /// calibration table.
        /// </summary>
        /// <param name="i">Index</param>
        /// <param name="x">Measurement</param>
        /// <param name="y">Y-axis setpoint</param>
        /// <returns>Ok/Error</returns>
        public bool Insert(int i, double x, double y)
        {
            // CheckIndex requires i < Count, so this cannot insert at the end or into an empty
            // table; Append covers those cases.
            if (!CheckIndex(i))
            {
                return false;
            }

            if (!CheckRange(y))
            {
                return false;
            }

            // Both arrays get the new element at the same index, keeping the pairing. As in Set, a
            // monotony failure returns false with the element already inserted.
            m_x.Insert(i, x);
            m_y.Insert(i, y);

            if (!CheckMonotony())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends a new measurement and y value in the
        /// calibration table.
        /// </summary>
        /// <param name="x">Measurement</param>
        /// <param name="y">Y-axis setpoint</param>
        /// <returns>Ok/Error</returns>
        public bool Append(double x, double y)
        {
            // No index check is needed, but as with Set, a monotony failure leaves the appended
            // pair in place.
            if (!CheckRange(y))
            {
                return false;
            }

            m_x.Add(x);
            m_y.Add(y);

            if (!CheckMonotony())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends an interpolated point with a given measurement and an
        /// interpolated setpoint to the calibration table.
        /// </summary>
        /// <param name="setX">x-axis setpoint</param>
        /// <param name="measX">measurement</param>
        /// <returns>Ok/Error</returns>
        public bool AppendInterpolatedToSetX(double setX, double measX)
        {
            // Both neighbour Y values come from the initial snapshot, so it must be filled before
            // this is called.
            double initialMeasX = -99;
            double initialSetX = -99;
            
            if (!GetInitialY(setX, out initialSetX))
            {
                return false;
            }

            // Perform interpolation if the measurement has a known index
            double offSetX;
            // When measX differs from setX, initialMeasX becomes the snapshot slope between them.
            // Example: initial Y at 10 is 100 and at 12 is 120, giving (120-100)/(12-10) = 10.
            if (setX != measX)
            {
                double initialMeasYForMeasX = -99;
                if (!GetInitialY(measX, out initialMeasYForMeasX))
                {
                    return false;
                }
                initialMeasX = (initialMeasYForMeasX - initialSetX) / (measX - setX);
            }
            else
            {
                // With measX equal to setX the slope is taken as 0, so the appended Y is the
                // snapshot Y at setX.
                initialMeasX = 0;
            }

            // Mirrors the snapshot around setX: 100 - (12-10)*10 = 80, so (10, 80) is appended. In
            // general the result is 2*Y(setX) - Y(measX).
            offSetX = initialSetX - ((measX - setX) * initialMeasX);

            if (!Append(setX, offSetX))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Appends an interpolated point with a given measurement and an
        /// interpolated setpoint to the calibration table.
        /// </summary>
        /// <param name="setX">x-axis setpoint</param>
        /// <returns>Ok/Error</returns>
        public bool AppendInterpolatedToMeasX(double setX, double measX)
        {
            // The Y comes from the snapshot at setX but is stored against measX. Example: initial
            // Y at 10 is 100 and measX is 12, so (12, 100) is appended.
            double initialSetPointForSetX = -99;

            if (!GetInitialY(setX, out initialSetPointForSetX))
            {
                return false;
            }

            if (!Append(measX, initialSetPointForSetX))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Removes the ith element of a calibration table.
        /// </summary>
        /// <param name="i">Element to be deleted</param>
        /// <returns>OK/Error</returns>
        public bool RemoveAt(int i)
        {
            // Removes the pair from both arrays together; no range or monotony check follows a
            // removal.
            if (!CheckIndex(i))
            {
                return false;
            }

            m_x.RemoveAt(i);
            m_y.RemoveAt(i);

            return true;
        }

        /// <summary>
        /// Clears the cal table.
        /// </summary>
        public override void Clear()
        {
            // Only the working arrays are cleared; ClearInitial clears the snapshot separately.
            m_x.Clear();
            m_y.Clear();
        }

        /// <summary>
        /// Clears the initial cal table.
        /// </summary>
        public override void ClearInitial()
        {
            m_xInitial.Clear();
            m_yInitial.Clear();
        }

        /// <summary>
        /// Gives back the number of elements of a calibration table.
        /// </summary>
        public int Count
        {
            get
            {
                // The count comes from m_x alone, based on the equal-length rule kept by every
                // mutator.
                return m_x.Count;
            }
        }

        /// <summary>
        /// Gives back the number of elements of an initial calibration table.
        /// </summary>
        public int CountInitial
        {
            get
            {
                return m_xInitial.Count;
            }
        }

        // Checks if a given index i is within the allowed range
        public bool CheckIndex(int i)
        {
            // Logs the valid range as 0...Count-1, which prints "0...-1" for an empty table.
            if ((i < 0) || (i >= Count))
            {
                VFLogger.Instance.Critical(string.Format("Index {0} out of range (0...{1})", i, Count - 1));
                return false;
            }

            return true;
        }

        // Checks if a given index i is within the allowed range
        private bool CheckInitialIndex(int i)
        {
            if ((i < 0) || (i >= CountInitial))
            {
                VFLogger.Instance.Critical(string.Format("Index {0} out of range (0...{1})", i, CountInitial - 1));
                return false;
            }

            return true;
        }

        #endregion

        #region Checks

        /// <summary>
        /// Monotony constraint for x-values.
        /// </summary>
        public MonotonyType MonotonyX
        {
            get
            {
                return (MonotonyType)m_monotonyX.Value;
            }
            set
            {
                m_monotonyX.Value = (int)value;
            }
        }

        /// <summary>
        /// Monotony constraint for y-values.
        /// </summary>
        public MonotonyType MonotonyY
        {
            get
            {
                return (MonotonyType)m_monotonyY.Value;
            }
            set
            {
                m_monotonyY.Value = (int)value;
            }
        }

        // Checks monotony
        public override bool CheckMonotony()
        {
            // Validates the working arrays with the current MonotonyX and MonotonyY settings.
            return InternalCheckMonotony(Count, m_x, m_y);
        }

        // Checks monotony of initial cal table
        public override bool CheckInitialMonotony()
        {
            // Runs the same rules against the snapshot, for callers that validate the initial
            // data.
            return InternalCheckMonotony(CountInitial, m_xInitial, m_yInitial);
        }

        // Internal method for checking the monotony of a cal table
        private bool InternalCheckMonotony(int count, VFNumberArray1D x, VFNumberArray1D y)
        {
            // Zero or one point always passes, because monotony needs at least two values.
            if (count > 1)
            {
                // Check monotony of x-values
                if (MonotonyX != MonotonyType.None)
                {
                    MonotonyType actualType;
                    int jumpIndex;
                    // The monotony reported by VFMath.GetMonotony must equal the configured type
                    // exactly, and a failure inside GetMonotony also counts as a failed check.
                    if (!VFMath.GetMonotony((double[])x.Value.ToArray(typeof(double)), out actualType, out jumpIndex))
                    {
                        return false;
                    }

                    if (actualType != MonotonyX)
                    {
                        VFLogger.Instance.Critical("Cal table x values show an unexpected monotonic behavior");
                        return false;
                    }
                }

                // Check monotony of y-values
                if (MonotonyY != MonotonyType.None)
                {
                    MonotonyType actualType;
                    int jumpIndex;
                    if (!VFMath.GetMonotony((double[])y.Value.ToArray(typeof(double)), out actualType, out jumpIndex))
                    {
                        return false;
                    }

                    if (actualType != MonotonyY)
                    {
                        VFLogger.Instance.Critical("Cal table y values show an unexpected monotonic behavior");
                        return false;
                    }
                }
            }

            return true;
        }

        // Checks if value is within allowed range
        private bool CheckRange(double y)
        {
            // Only the DAC types are limited; FLOAT_CAL1 and any other type fall through to
            // default and accept every value.
            switch (TableType)
            {
                case CalTableType.DAC_CAL1:
                    {
                        // DAC_CAL1 holds a signed 16-bit range that MaxDAC caps further. Negative
                        // values inside the range only log a warning and still pass.
                        if ((y > 32767) || (y < -32768))
                        {
                            VFLogger.Instance.Critical(string.Format(
                                "Cal table element y = {0} out of absolute range (-32768...32767)", y));

                            return false;
                        }
                        if (y > MaxDAC)
                        {
                            VFLogger.Instance.Critical(string.Format(
                                "Cal table element y = {0} exceeds max DAC value {1}", y, MaxDAC));

                            return false;
                        }
                        if (y < 0)
                        {
                            VFLogger.Instance.Warning(string.Format(
                                "Cal table element y = {0} negative", y));
                        }
                    }
                    break;
                case CalTableType.DAC_CAL1_UINT16:
                    {
                        // The unsigned 16-bit type is limited to 0..65535 and also capped by
                        // MaxDAC used as a plain value.
                        if ((y > 65535) || (y < 0))
                        {
                            VFLogger.Instance.Critical(string.Format(
                                "Cal table element y = {0} out of absolute range (0...65535)", y));

                            return false;
                        }
                        if (y > MaxDAC)
                        {
                            VFLogger.Instance.Critical(string.Format(
                                "Cal table element y = {0} exceeds max DAC value {1}", y, MaxDAC));

                            return false;
                        }
                    }
                    break;
                case CalTableType.DAC_CAL1_UINT32:
                    {
                        if ((y > 4294967295) || (y < 0))
                        {
                            VFLogger.Instance.Critical(string.Format(
                                "Cal table element y = {0} out of absolute range (0...4294967295)", y));

                            return false;
                        }
                        // Here MaxDAC is a bit width: MaxDAC = 16 gives (1<<16)-1 = 65535 as the
                        // upper bound for Y.
                        ulong maxDAC = ((ulong)1 << MaxDAC) - 1;
                        if (y > maxDAC)
                        {
                            VFLogger.Instance.Critical(string.Format(
                                "Cal table element y = {0} exceeds max DAC value {1}", y, maxDAC));

                            return false;
                        }
                    }
                    break;
                default:
                    break;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Copies the X and Y data to the initial calibration data in
        /// VFCalTable.
        /// </summary>
        public override void CopyToInitialCalTable()
        {
            // The snapshot is cleared first so it starts empty before the working arrays are
            // copied in, which makes it mirror the current data.
            ClearInitial();
            m_x.CopyTo(m_xInitial);
            m_y.CopyTo(m_yInitial);
        }

        /// <summary>
        /// Checks if the data fields of the VFCalTable class are filled.
        /// </summary>
        /// <returns></returns>
        public override bool ContainsData()
        {
            // Requires both working arrays to be non-empty.
            return ((m_x.Count > 0) && (m_y.Count > 0));
        }

        /// <summary>
        /// Checks if the data fields of the initial VFCalTable class are filled.
        /// </summary>
        /// <returns></returns>
        public override bool ContainsInitialData()
        {
            return ((m_xInitial.Count > 0) && (m_yInitial.Count > 0));
        }

        /// <summary>
        /// Gets the minimum x-value of the initial calibration table.
        /// </summary>
        /// <param name="minX">out parameter</param>
        /// <returns>true if there was a minimum found</returns>
        public bool GetMinX(out double minX)
        {
            // Starts at Double.MaxValue, so an empty snapshot returns false with minX left at
            // Double.MaxValue.
            double x = Double.MaxValue;
            double tx = -99;
            double ty = -99;
            bool someMinFound = false;

            // The loop runs over all points of the initial arrays.
            for (int i = 0; i < CountInitial; i++)
            {
                // The loop stays inside 0..CountInitial-1, so GetInitial succeeds for every index
                // and the result is true exactly when the snapshot has at least one point.
                if (GetInitial(i, out tx, out ty))
                {
                    someMinFound = true;

                    if (tx < x)
                        x = tx;
                }
            }

            minX = x;

            return someMinFound;
        }

        /// <summary>
        /// Gets the maximum x-value of the initial calibration table.
        /// </summary>
        /// <param name="maxX">out parameter</param>
        /// <returns>true if there was a maximum found</returns>
        public bool GetMaxX(out double maxX)
        {
            // Starts at Double.MinValue, the most negative finite double, so an empty snapshot
            // returns false with that value in maxX.
            double x = Double.MinValue;
            double tx = -99;
            double ty = -99;
            bool someMaxFound = false;

            for (int i = 0; i < CountInitial; i++)
            {
                if (GetInitial(i, out tx, out ty))
                {
                    someMaxFound = true;

                    if (tx > x)
                        x = tx;
                }
            }

            maxX = x;

            return someMaxFound;
        }

        /// <summary>
        /// Gets the minimum y-value of the initial calibration table.
        /// </summary>
        /// <param name="minY">out parameter</param>
        /// <returns>true if there was a minimum found</returns>
        public bool GetMinY(out double minY)
        {
            // Same scan as GetMinX but over the initial Y values; an empty snapshot leaves
            // Double.MaxValue and returns false.
            double y = Double.MaxValue;
            double tx = -99;
            double ty = -99;
            bool someMinFound = false;

            for (int i = 0; i < CountInitial; i++)
            {
                if (GetInitial(i, out tx, out ty))
                {
                    someMinFound = true;

                    if (ty < y)
                        y = ty;
                }
            }

            minY = y;

            return someMinFound;
        }

        /// <summary>
        /// Gets the maximum y-value of the initial calibration table.
        /// </summary>
        /// <param name="maxY">out parameter</param>
        /// <returns>true if there was a maximum found</returns>
        public bool GetMaxY(out double maxY)
        {
            // Same scan as GetMaxX but over the initial Y values; an empty snapshot leaves
            // Double.MinValue and returns false.
            double y = Double.MinValue;
            double tx = -99;
            double ty = -99;
            bool someMaxFound = false;

            for (int i = 0; i < CountInitial; i++)
            {
                if (GetInitial(i, out tx, out ty))
                {
                    someMaxFound = true;

                    if (ty > y)
                        y = ty;
                }
            }

            maxY = y;

            return someMaxFound;
        }
    }
}
