/*
 * Holds a calibration table that is one flat list of numbers with no axis, and converts it to and
 * from a compact bracketed string and a labelled text file. Both loaders clear the values and
 * parameters first. They then read the header fields in a fixed order and reject any type whose
 * basic type is not zero-dimensional. Next they read exactly the stated number of values, and any
 * remaining entries become parameters. The two writers emit fields in the same order their loaders
 * expect, and values are kept as doubles whether the table type is integer or float.
 */
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Logging;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.Instruments
{
    public class VFCalTable0dim : VFCalTable 
    {
        #region Data
        /// <summary>
        /// Stores every value as a double, even for INT_VALUES tables; the integer form is produced
        /// only when writing.
        /// </summary>
        protected VFNumberArray1D m_x = new VFNumberArray1D("X");
        /// <summary>
        /// Carried through load and save, but Append and Insert never compare against it, so it
        /// does not limit Count.
        /// </summary>
        VFInteger m_maxSize = new VFInteger("Max Size", 0);
        #endregion

        #region Properties
        public int MaxSize
        {
            get { return m_maxSize.Value; }
            set { m_maxSize.Value = value; }
        }
        #endregion

        #region Constructor
        public VFCalTable0dim(string externalCalTableName)
            : base(externalCalTableName)
        {
            SetupTableType();
        }

        public VFCalTable0dim(string externalCalTableName, VFInstrumentManager instrumentManager)
            : base(externalCalTableName, instrumentManager)
        {
            SetupTableType();
        }

        /// <summary>
        /// Both constructors default to float values; FromString or ImportFromTextFile overwrite
        /// the type with the one stored in the data.
        /// </summary>
        void SetupTableType()
        {
            TableType = CalTableType.FLOAT_VALUES;

        }
        #endregion

        #region Conversion & File functions
        public override bool FromString(string str)
        {
            try
            {
                Clear();
                ClearParameters();
                string[] entryArray = VFCalTable.GetEntries(str);
                bool isOldVersion = true;
                int offset = 0;
                // A leading "version2" entry shifts every field by one and adds a timestamp after
                // the size. In that form the name is at 1, type 2, reserved 3, max size 4, size 5,
                // timestamp 6, and values start at 7. In the old form the name is at 0 and values
                // start at 5.
                if (entryArray[0] == "version2")
                {
                    isOldVersion = false;
                    offset = 1;
                }

                InternalCalTableName = CalTableStringToString(entryArray[0 + offset]);
                // Both the internal and the external name come from the same entry.
                ExternalCalTableName = CalTableStringToString(entryArray[0 + offset]);

                TableType = (CalTableType)CalTableHexToInt(entryArray[1 + offset]);
                CalTableBasicType tableBasicType = VFCalTable.GetCalTableBasicType(TableType);
                switch (tableBasicType)
                {
                    case CalTableBasicType.CalTable0dim:
                        break;
                    default:
                        VFLogger.Instance.Critical("Cal table type \"" + TableType.ToString() + "\" not supported");
                        return false;
                }
                Reserved = CalTableHexToInt(entryArray[2 + offset]);
                MaxSize = CalTableHexToInt(entryArray[3 + offset]);
                // The count of values to read comes from this entry alone, not from MaxSize. For
                // example, a version2 string with size 3 reads values from entries 7 to 9 and
                // parameters from 10 onward.
                int size = CalTableHexToInt(entryArray[4 + offset]);
                int i = 5 + offset;
                if (!isOldVersion)
                {
                    TimeStamp = CalTableStringToDateTime(entryArray[5 + offset]);
                    i = 6 + offset;
                }

                int n = i + size;

                // Only INT and FLOAT entries are accepted here, even though the basic-type check
                // above has passed. Returning false leaves the table partly filled.
                for (int j = i; j < n; j++)
                {
                    switch (TableType)
                    {
                        case CalTableType.INT_VALUES: m_x.Add(CalTableHexToInt(entryArray[j])); break;
                        case CalTableType.FLOAT_VALUES: m_x.Add(CalTableFloatToDouble(entryArray[j])); break;
                        default: VFLogger.Instance.Critical("Cal table type \"" + TableType.ToString() + "\" not yet implemented"); return false;
                    }
                }
                // Every entry after the values is handed to the base class as a parameter line.
                for (int j = n; j < entryArray.Length; j++)
                {
                    ImportLineToParameter(entryArray[j]);
                }
            }
            catch (Exception e)
            {
                VFLogger.Instance.Critical(e);
                VFLogger.Instance.Critical("Could not initialize cal table from string \"" + str + "\"");
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            // An empty table only logs a warning and still produces a valid header with a count of
            // zero.
            if (this.Count < 1)
            {
                VFLogger.Instance.Warning("Cal table does not contain any elements");
            }
            StringBuilder sb = new StringBuilder();
            // Header numbers are written as lower-case hex between "#H" and "u", so a MaxSize of
            // 255 becomes "#Hffu". This is the form FromString reads back with CalTableHexToInt.
            sb.AppendFormat("(version2,\"{0}\",#H{1:x}u,#H{2:x}u,#H{3:x}u,#H{4:x}u", InternalCalTableName, (int)TableType, Reserved, MaxSize, Count);
            sb.Append(String.Format(",{0}",TimeStamp));
            for (int i = 0; i < Count; i++)
            {
                switch (TableType)
                {
                    case CalTableType.INT_VALUES: sb.AppendFormat(",#H{0:x}u", VFMath.DoubleToInt(m_x[i])); break;
                    // Float values are narrowed to float before formatting, so precision beyond
                    // single precision is lost in the string.
                    case CalTableType.FLOAT_VALUES: sb.AppendFormat(",{0}f", (float)m_x[i]); break;
                    // Returns null rather than a partial string for unsupported types.
                    default: VFLogger.Instance.Critical("Cal table type \"" + TableType.ToString() + "\" not yet implemented"); return null;
                }
            }
            foreach (VFString param in m_ParameterList)
            {
                sb.Append("," + param.Name + ":" + param.Value);
            }

            sb.Append(")");
            return sb.ToString();
        }

        public override bool ExportToTextFile(string fileName)
        {
            try
            {
                System.IO.StreamWriter file = new System.IO.StreamWriter(fileName);

                // The export time is also stored in TimeStamp, so the object and the file agree
                // after a successful export.
                DateTime timeStamp = DateTime.Now;
                file.WriteLine(timeStamp.ToString());
                TimeStamp = timeStamp;

                file.WriteLine("External cal table name:");
                file.WriteLine(ExternalCalTableName);

                file.WriteLine("External cal table number:");
                file.WriteLine("" + ExternalCalTableNumber);

                file.WriteLine("Internal cal table name:");
                file.WriteLine(InternalCalTableName);

                file.WriteLine("");
                file.WriteLine("ID:");
                file.WriteLine(String.Format("{0} (\"{1}\")", ((int)TableType), TableType.ToString()));

                file.WriteLine("Reserved value:");
                file.WriteLine("" + Reserved);

                file.WriteLine("Max size:");
                file.WriteLine("" + MaxSize);

                file.WriteLine("Used size:");
                file.WriteLine("" + Count);

                file.WriteLine("");
                file.WriteLine("Values:");
                for (int i = 0; i < Count; i++)
                {
                    switch (TableType)
                    {
                        case CalTableType.INT_VALUES: file.WriteLine("" + VFMath.DoubleToInt(m_x[i])); break;
                        // The text file keeps the full double, unlike ToString, which narrows to
                        // float.
                        case CalTableType.FLOAT_VALUES: file.WriteLine("" + m_x[i]); break;
                        default: VFLogger.Instance.Critical("Cal table type \"" + TableType.ToString() + "\" not yet implemented"); return false;
                    }
                }

                file.WriteLine("");
                file.WriteLine("Parameters:");
                foreach (VFString param in m_ParameterList)
                {
                    file.WriteLine(param.Name + ": " + param.Value);
                }

                file.Close();
                file.Close();

                // Runs only after the writer is closed, so the file exists and is complete.
                VFFileSystem.ChangeFileRightsToEveryone(fileName);
            }
            catch (Exception e)
            {
                VFLogger.Instance.Critical(e);
                VFLogger.Instance.Critical("Could not export cal table to text file \"" + fileName + "\"");
                return false;
            }
            return true;
        }

        public override bool ImportFromTextFile(string fileName)
        {
            // Clearing happens outside the try, so a failed import leaves an emptied or partly
            // filled table.
            Clear();
            ClearParameters();
            try
            {
                System.IO.StreamReader file = new System.IO.StreamReader(fileName);
                string s;
                string t = file.ReadLine();
                DateTime timeStamp;
                if (DateTime.TryParse(t, out timeStamp))
                {
                    TimeStamp = timeStamp;
                }
                else
                {
                    // Falls back to the file's last write time when the first line is not a date.
                    TimeStamp = new System.IO.FileInfo(fileName).LastWriteTime;
                    // data not existent => maybe it's an old file. Continue anway
                }
                s = file.ReadLine();
                t = file.ReadLine();
                // The second value line is stored in Name, although the exporter writes the
                // external name there.
                Name = t;
                s = file.ReadLine();
                t = file.ReadLine();
                ExternalCalTableNumber = Convert.ToInt64(t);
                s = file.ReadLine();
                t = file.ReadLine();
                InternalCalTableName = t;
                s = file.ReadLine();
                s = file.ReadLine();
                t = file.ReadLine();
                // The ID line holds the number followed by the quoted name, so only its first two
                // characters are parsed. A one-digit type leaves a trailing space, which
                // Convert.ToInt32 tolerates.
                TableType = (CalTableType)Convert.ToInt32(t.Substring(0, 2));
                CalTableBasicType tableBasicType = VFCalTable.GetCalTableBasicType(TableType);
                switch (tableBasicType)
                {
                    case CalTableBasicType.CalTable0dim:
                        break;
                    default:
                        VFLogger.Instance.Critical("Cal table type \"" + TableType.ToString() + "\" not supported");
                        return false;
                }
                s = file.ReadLine();
                t = file.ReadLine();
                Reserved = Convert.ToInt32(t);
                s = file.ReadLine();
                t = file.ReadLine();
                MaxSize = Convert.ToInt32(t);
                s = file.ReadLine();
                t = file.ReadLine();
                int size = Convert.ToInt32(t);
                // Skips the blank line and the "Values:" label.
                s = file.ReadLine();
                s = file.ReadLine();
                for (int i = 0; i < size; i++)
                {
                    // Parsed as double for both types, which works because integer exports are
                    // written as plain decimal numbers.
                    m_x.Add(Convert.ToDouble(file.ReadLine()));
                }

                s = file.ReadLine();
                t = file.ReadLine();
                // Parameters are read only if the line after the blank separator is the
                // "Parameters:" label. Each remaining line is then passed to
                // ImportLineToParameter.
                if ((t != null) && (t.Contains("Parameters:")))
                {
                    while (!file.EndOfStream)
                    {
                        t = file.ReadLine();
                        ImportLineToParameter(t);
                    }
                }
                file.Close();
            }
            catch (Exception e)
            {
                VFLogger.Instance.Critical(e);
                VFLogger.Instance.Critical("Could not import cal table from text file \"" + fileName + "\"");
                return false;
            }
            return true;
        }
        #endregion

        #region Public Get/Set functions
        public bool Get(int i, out double x)
        {
            // If the index check fails, x is left at -99 and the result is false.
            x = -99;

            if (!CheckIndex(i))
            {
                return false;
            }
            x = m_x[i];
            return true;
        }

        public bool Set(int i, double x)
        {
            if (!CheckIndex(i))
            {
                return false;
            }
            m_x[i] = x;
            return true;
        }

        /// <summary>
        /// CheckIndex requires i to be below Count, so inserting at the end, or into an empty
        /// table, is rejected; Append covers that case.
        /// </summary>
        public bool Insert(int i, double x)
        {
            if (!CheckIndex(i))
            {
                return false;
            }
            m_x.Insert(i, x);
            return true;
        }

        public bool Append(double x)
        {
            m_x.Add(x);
            return true;
        }

        public bool RemoveAt(int i)
        {
            if (!CheckIndex(i))
            {
                return false;
            }
            m_x.RemoveAt(i);
            return true;
        }

        public override void Clear()
        {
            m_x.Clear();
        }

        // If you have to initialize a calibration table with default values always use this function, NOT Clear().
        public override void ClearInitial()
        {
            Clear();
        }

        public int Count
        {
            get
            {
                return m_x.Count;
            }
        }

        // returns true if all entries are in range, otherwise false
        bool CheckIndex(int i)
        {
            if (i < 0 || i >= Count)
            {
                VFLogger.Instance.Critical(String.Format("Index {0} out of range (0...{1})", i, Count - 1));
                return false;
            }
            return true;
        }

        public override bool ContainsData()
        {
            return m_x.Count > 0;
        }

        /// <summary>
        /// Identical to ContainsData here, because this table has no separate initial content.
        /// </summary>
        public override bool ContainsInitialData()
        {
            return m_x.Count > 0;
        }

        public bool GetMin(out double min)
        {
            // Starts at the largest double so the first value always replaces it. For {3, -1, 2}
            // the result is -1. On an empty table it returns false and min stays double.MaxValue.
            min = double.MaxValue;

            bool ok = false;
            for (int i = 0; i < Count; i++)
            {
                if (Get(i, out double x))
                {
                    ok = true;

                    if (x < min)
                    {
                        min = x;
                    }
                }
            }
            return ok;
        }

        public bool GetMax(out double max)
        {
            // double.MinValue is the most negative double, so any stored value replaces it. On an
            // empty table it returns false with max left at that value.
            max = double.MinValue;

            bool ok = false;
            for (int i = 0; i < Count; i++)
            {
                if (Get(i, out double x))
                {
                    ok = true;

                    if (x > max)
                    {
                        max = x;
                    }
                }
            }
            return ok;
        }
        #endregion
    }
}
