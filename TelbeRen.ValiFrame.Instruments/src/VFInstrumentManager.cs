/*
 * Keeps two lists of instruments: every instrument created from the stored settings, and the
 * subset a run uses. LoadInstruments reads parallel setting lists through the XML serializer,
 * loads each assembly, creates an online or offline instance and appends it to the full list;
 * ReplaceInstrument swaps one entry in place. Callers then pick instruments by type and per-type
 * sub-index into the in-use list. ConnectInstruments, DisconnectInstruments and
 * CheckInstrumentRevisions act only on that list. Lookups count matches in list order with
 * IsAssignableFrom, so a sub-index also counts subclasses of the given type.
 */
using System.Collections.Generic;
using System.Linq;
using TelbeRen.ValiFrame.Base;
using TelbeRen.ValiFrame.Base.UserInteraction;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// Instrument Manager.
    /// </summary>
    public class VFInstrumentManager : VFComponentClass
    {
        /// <summary>
        /// Order matters: a sub-index counts matches in this order, and SaveInstruments keys each
        /// entry by its position.
        /// </summary>
        private List<IVFInstrument> m_InstrumentList = new List<IVFInstrument>();
        /// <summary>
        /// May hold the same instrument more than once. ClearInstrumentList and ReplaceInstrument
        /// do not change it.
        /// </summary>
        private List<IVFInstrument> m_InstrumentInUseList = new List<IVFInstrument>();
        /// <summary>
        /// Set only when a LoadInstruments run finishes; while it is true, LoadInstruments returns
        /// at once. ClearInstrumentList resets it.
        /// </summary>
        private bool m_InstrumentsLoaded;
        private bool m_PlugInMode;

        public VFInstrumentManager()
            : base("Instrument Manager")
        {
        }


        public bool PlugInMode
        {
            get { return m_PlugInMode; }
            set { m_PlugInMode = value; }
        }

        /// <summary>
        /// Returns the list itself, not a copy, so changes made by callers change the manager's
        /// state.
        /// </summary>
        public List<IVFInstrument> InstrumentList
        {
            get { return m_InstrumentList; }
        }

        public List<IVFInstrument> InstrumentInUseList
        {
            get { return (m_InstrumentInUseList); }
        }

        /// <summary>
        /// Indicates, whether instrumentList has an instrument of type Type and a given sub index. No exceptions thrown.
        /// </summary>
        /// <param name="instrumentType"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        public bool IsInstrumentAvailable(System.Type instrumentType, int no)
        {
            // Counts no down for each match. Example with [A1, B, A2], type A and no = 1: A1 drops
            // no to 0, B is skipped, and A2 finds no == 0 and returns true. A negative no never
            // reaches 0, so the result is false.
            foreach (IVFInstrument instrument in InstrumentList)
            {
                if (instrumentType.IsAssignableFrom(instrument.GetType()))
                {
                    if (no == 0)
                    {
                        return (true);
                    }
                    no--;
                }
            }
            return (false);
        }


        public IVFInstrument GetInstrument(System.Type instrumentType, int index = 0)
        {
            try
            {
                // ElementAt throws when index is negative or not below the number of matches. That
                // exception, or any other from the query, is logged and turned into an
                // ApplicationException, so this method either returns a match or throws.
                return InstrumentList
                    .Where(instrument => instrumentType.IsAssignableFrom(instrument.GetType())).ElementAt(index);
            }
            catch
            {
                Log.Warning($"Could not find an instrument of type '{instrumentType.ToString()}' and index {index}.");
                throw new System.ApplicationException(
                    $"Could not find an instrument of type '{instrumentType}' and index {index}.");
            }
        }

        /// <summary>
        /// Get an instrument from the in Use list of type TInstrument by an given index.
        /// </summary>
        /// <typeparam name="TInstrument"></typeparam>
        /// <param name="index">Index of the instrument</param>
        public TInstrument GetInstrumentInUse<TInstrument>(int index = 0) where TInstrument : IVFInstrument
        {
            // The is test skips null entries. The query is deferred, so Count() and ElementAt each
            // enumerate the in-use list again.
            var instruments = InstrumentInUseList.Where(instrument => instrument is TInstrument)
                .Cast<TInstrument>();
            // A negative index passes this check, and ElementAt then throws
            // ArgumentOutOfRangeException instead of the ApplicationException.
            if (index >= instruments.Count())
            {
                throw new System.ApplicationException(
                    $"Could not find an instrument of type '{typeof(TInstrument)}' and index {index} (found {instruments.Count()})");
            }

            return instruments.ElementAt(index);
        }

        public virtual void ClearInstrumentList()
        {
            // Resetting the flag lets the next LoadInstruments call load again; instruments in the
            // in-use list stay there.
            m_InstrumentList.Clear();
            m_InstrumentsLoaded = false;
        }

        public virtual void ClearInstrumentInUseList()
        {
            m_InstrumentInUseList.Clear();
        }

        /// <summary>
        /// Add that instrument in the instrument list to the in use list. If the instrument does not exist, an exception is thrown
        /// </summary>
        /// <param name="instrumentType"></param>
        /// <param name="subIndex"></param>
        public virtual void AddInstrumentInUse(System.Type instrumentType, int subIndex)
        {
            try
            {
                // Selects from the full list, so the instrument does not need to be in use yet; a
                // repeated call adds it again.
                IVFInstrument instrument = GetInstrument(instrumentType, subIndex);

                m_InstrumentInUseList.Add(instrument);
            }
            catch
            {
                // Any failure, including the ApplicationException from GetInstrument, is logged
                // and rethrown with this message.
                Log.Warning(
                    $"Could not find an instrument of type '{instrumentType}' and index {subIndex} and could not add it to instrument in use list.");
                throw new System.ApplicationException(
                    $"Could not find an instrument of type '{instrumentType}' and index {subIndex} could not add it to instrument in use list.");
            }
        }

        public virtual void AddInstrumentInUse(IVFInstrument instrument)
        {
            m_InstrumentInUseList.Add(instrument);
        }

        public virtual bool SaveInstruments(string registryParentKey)
        {
            try
			{
                string RegistryKey = VFObject.RegistryRootKey.ToString() + @"\" + registryParentKey.ToString();

                
                // Any exception from saving, such as a failed cast below, is logged here and
                // reported as false; instruments stored before it stay stored.
                SaveInstrumentsToSettingFile2(registryParentKey);
            }
            catch (System.Exception e)
            {
                Log.Critical(e);
                Log.Critical("Could not get instrument dll filenames from registry");
                return false;
            }
            return true;
        }
        private void SaveInstrumentsToSettingFile2(string registryParentKey)
        {
            for (int i = 0; i < m_InstrumentList.Count; i++)
            {
                // Each entry must be a VFBaseInstrument, or the cast throws. Keys use list
                // position: parent "Setup" and the third instrument give
                // "Setup/Instruments/Instrument2".
                VFBaseInstrument temp = (VFBaseInstrument)m_InstrumentList[i];
                temp.StoreSettings($"{registryParentKey}/Instruments/Instrument{i}");
            }
        }

        public virtual bool ReplaceInstrument(System.Type instrumentType, int subIndex, string dllFileName)
        {
            int instrIndex = 0;
            int usedIndex = 0;
            // Finds the list position of the subIndex-th match. Example with [A, B, A], type A and
            // subIndex 1: position 0 raises instrIndex to 1, and position 2 meets instrIndex >=
            // subIndex and breaks, so usedIndex is 2. No match leaves usedIndex equal to Count.
            for (usedIndex = 0; usedIndex < InstrumentList.Count; usedIndex++)
            {
                if (instrumentType.IsAssignableFrom(InstrumentList[usedIndex].GetType()))
                {
                    if (instrIndex >= subIndex)
                    {
                        break;
                    }
                    instrIndex++;
                }
            }
            if (usedIndex < InstrumentList.Count)
            {
                IVFInstrument original = InstrumentList[usedIndex];

                VFComponentLoader cLoader = new VFComponentLoader();

                Log.Internal("Loading '" + dllFileName + "'");

                VFComponent component;
                // Load is used here rather than TryLoad; a false result leaves the list unchanged.
                if (!cLoader.Load(dllFileName, out component))
                {
                    Log.Critical("Could not load instrument assembly '" + dllFileName + "'");
                    return false;
                }

                IVFComponentClass component1;

                // The new instance is online or offline to match the one it replaces.
                if (!original.DoNotConnect)
                {
                    component1 = component.CreateInstance();
                }
                else
                {
                    component1 = component.CreateOfflineInstance();
                }
                IVFInstrument Instr = (component1 as IVFInstrument);

                if (Instr != null)
                {
                    // Copies the original's connection settings so the replacement uses the same
                    // address, timeout and offline state.
                    Instr.DllName = dllFileName;
                    Instr.Description = original.Description;
                    Instr.DoNotConnect = original.DoNotConnect;
                    Instr.TimeOut = original.TimeOut;
                    Instr.Address = original.Address;
                    InstrumentList.Remove(original);
                    // Inserting at the same position keeps sub-index lookups and the Instrument{i}
                    // save keys pointing at this slot. Only InstrumentList changes; an original
                    // already in InstrumentInUseList stays there.
                    InstrumentList.Insert(usedIndex, Instr);
                }
                else
                {
                    Log.Critical("Could not create instrument from '" + dllFileName + "'");
                    return false;
                }
            }
            else
            {
                Log.Warning($"Could not find an instrument of type '{instrumentType}' and index {subIndex}.");
                throw new System.ApplicationException(
                    $"Could not find an instrument of type '{instrumentType}' and index {subIndex}.");
            }

            return true;
        }

        public bool InstrumentsLoaded
        {
            get { return m_InstrumentsLoaded; }
        }

        /// <summary>
        /// Loads instruments.
        /// </summary>
        /// <param name="registryParentKey">Registry key where instruments are stored.</param>
        /// <returns></returns>
        public virtual bool LoadInstruments(string registryParentKey)
        {
            // Repeated calls after a finished load do nothing and report success.
            if (m_InstrumentsLoaded)
            {
                return true;
            }


			
				List<VFInstrumentSettings> instrumentsSettings;
			try
			{
                 // Any failure reading the settings returns false without logging.
                 instrumentsSettings = LoadInstrumentsSettings(registryParentKey);
            }
            catch (System.Exception)
            {
                return false;
            }

            try
            {
                VFComponentLoader cLoader = new VFComponentLoader();

                for (int i = 0; i < instrumentsSettings.Count; i++)
                {
                    VFInstrumentSettings setting = instrumentsSettings[i];

                    Log.Internal("Loading '" + setting.DllFileName + "'");

                    VFComponent component;

                    // An assembly that does not load is logged and skipped, and loading goes on
                    // with the next entry. An instance that is not an IVFInstrument is skipped
                    // without a log entry.
                    if (!cLoader.TryLoad(setting.DllFileName, out component))
                    {
                        Log.Internal("Could not load instrument assembly '" + setting.DllFileName + "'");
                        continue;
                    }

                    IVFInstrument instrument = CreateInstrumentInstance(component, setting);

                    if (instrument != null)
                    {
                        instrument.DllName = setting.DllFileName;

                        // A settings failure stops the whole load: instruments added so far stay
                        // in InstrumentList, and InstrumentsLoaded stays false. The i in the
                        // message is the settings position, which also counts skipped entries.
                        if (!instrument.GetSettings(setting.RegistryKeyName))
                        {
                            Log.Critical(
                                $"Could not get settings from registry for instrument {i}");
                            return false;
                        }

                        // Applied after GetSettings. It only ever sets DoNotConnect to true; a
                        // false flag leaves the value as it was.
                        if (setting.DoNotConnectFlag)
                        {
                            instrument.DoNotConnect = true;
                        }

                        InstrumentList.Add(instrument);
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Critical("Could not load all instrument dlls", e);
                return false;
            }

            m_InstrumentsLoaded = true;
            return true;
        }

        private static IVFInstrument CreateInstrumentInstance(VFComponent component, VFInstrumentSettings setting)
        {
            IVFComponentClass instr;

            // Entries flagged do-not-connect get an offline instance. The as cast gives null when
            // the created object is not an IVFInstrument.
            if (setting.DoNotConnectFlag)
            {
                instr = component.CreateOfflineInstance();
            }
            else
            {
                instr = component.CreateInstance();
            }

            return (instr as IVFInstrument);
        }

        private List<VFInstrumentSettings> LoadInstrumentsSettings(string parentKey)
        {
            IList<string> dllFileNames = new List<string>();
            IList<bool> doNotConnect = new List<bool>();
            IList<string> registryKeyNames = new List<string>();
            IList<string> descriptions = new List<string>();

            // The serializer fills four parallel lists; entry i of each list describes the same
            // instrument.
            VFXml2Serializer.Instance.LoadInstruments(parentKey, ref dllFileNames, ref doNotConnect,
                ref registryKeyNames, ref descriptions);

            List<VFInstrumentSettings> instrSettings = new List<VFInstrumentSettings>();
            // The DLL name list sets the count. If any other list is shorter, an
            // ArgumentOutOfRangeException is thrown, which LoadInstruments turns into false.
            for (int i = 0; i < dllFileNames.Count; i++)
            {
                instrSettings.Add(new VFInstrumentSettings
                {
                    DllFileName = dllFileNames[i],
                    DoNotConnectFlag = doNotConnect[i],
                    RegistryKeyName = registryKeyNames[i],
                    Description = descriptions[i]
                });
            }

            return instrSettings;
        }

        public virtual bool ConnectInstruments()
        {
            Log.Progress("Instrument Connections");
            try
            {
                // Every in-use instrument is closed first; if any close fails, nothing is
                // connected and the result is false.
                if (!DisconnectInstruments())
                {
                    return false;
                }

                Log.Internal("Connecting instruments");
                for (int i = 0; i < InstrumentInUseList.Count; i++)
                {
                    IVFInstrument instrum = InstrumentInUseList[i];
                    // Instruments marked DoNotConnect, or not needing a startup connection, only
                    // get a status message; Connect is called for the others.
                    string connectStatus = instrum.ConnectionAtStartupRequired ? "Opening" : "Preparing";
                    string offlineOrOnline = instrum.DoNotConnect ? "offline" : "online";
                    string statusMsg = connectStatus + " " + offlineOrOnline + " connection to " + instrum.Model +
                                       " at " + instrum.Address;
                    Services.StartUpProgress.SetStatusMessage(statusMsg);
                    Log.Progress(statusMsg);

                    try
                    {
                        if (!instrum.DoNotConnect && instrum.ConnectionAtStartupRequired)
                        {
                            instrum.Connect(instrum.Address, instrum.TimeOut, true, true);
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Asks the user until a retry connects or the user chooses Cancel. Cancel
                        // returns false and leaves instruments earlier in the list connected. Each
                        // failed retry calls Disconnect before asking again; an exception from
                        // that call reaches the outer catch.
                        bool noError = false;
                        while (!noError)
                        {
                            ResultE yes = Services.UserInteraction.ShowMessage(new System.Windows.Forms.Form() {TopMost = true},
                                "Could not connect to instrument " + instrum.Model + " at " + instrum.Address +
                                "! Please make sure that the instrument is powered on! Retry?\r\nAdditional information: " + e.Message,
                                "Error", OptionsE.RetryCancel, IconE.Question, DefaultOptionE.Button1);
                            if (yes == ResultE.Cancel)
                            {
                                return false;
                            }

                            try
                            {
                                instrum.Connect(instrum.Address, instrum.TimeOut, true, true);
                                noError = true;
                            }
                            catch
                            {
                                // just try again or end by continue
                                instrum.Disconnect();
                            }
                        }
                    }

                    // Logged for every in-use instrument, including ones that were not connected.
                    Log.Internal("Connecting " + instrum.Model + " at " + instrum.Address + ", SN " +
                                 instrum.SerialNumber + ", Firmware " + instrum.InstrumentRevision + ", Options " +
                                 instrum.Options);
                }
            }
            catch (System.Exception e)
            {
                Log.Critical(e);
                Log.Critical("Could not connect all instruments");
                return false;
            }

            return true;
        }

        public virtual bool DisconnectInstruments()
        {
            Log.Internal("Closing instrument connections");
            bool noError = true;
            // Tries every instrument even after a failure, so one failing instrument does not keep
            // the rest open; an empty list gives true.
            for (int i = 0; i < InstrumentInUseList.Count; i++)
            {
                IVFInstrument instrum = InstrumentInUseList[i];
                Log.Internal("Closing connection to " + instrum.Model + " at " + instrum.Address);
                try
                {
                    instrum.Disconnect();
                }
                catch (System.Exception)
                {
                    Log.Critical(
                        $"Could not close connection to instrument {i} at {instrum.Address}");
                    noError = false;
                }
            }

            return noError;
        }

        public virtual void AddRequiredRevisions(System.Type instrumentType, int subindex, string[] requiredRevisions)
        {
            // The empty model is passed on into the RevisionInfo.
            AddRequiredRevisions(instrumentType, subindex, string.Empty, requiredRevisions);
        }

        public virtual void AddRequiredRevisions(System.Type instrumentType, int subindex, string model,
            string[] requiredRevisions)
        {
            RevisionInfo revInfo = new RevisionInfo();
            revInfo.Model = model;
            revInfo.SupportedRevisions = requiredRevisions;

            AddRequiredRevisions(instrumentType, subindex, revInfo);
        }

        public virtual void AddRequiredRevisions(System.Type instrumentType, int subindex,
            RevisionInfo requiredRevisions)
        {
            // Looks in the full list, not the in-use list, and throws an ApplicationException when
            // no match exists. Each call appends, so calling twice adds the RevisionInfo twice.
            IVFInstrument instrument = GetInstrument(instrumentType, subindex);
            if (instrument == null)
            {
                return;
            }

            instrument.RequiredRevisions.Add(requiredRevisions);
        }

        public virtual bool CheckInstrumentRevisions(out string errorMsg)
        {
            bool error = false;
            errorMsg = "";
            // Checks every in-use instrument rather than stopping at the first failure. Each
            // message is appended with a newline, so two failures give "msgA\nmsgB\n"; errorMsg
            // stays empty when all pass.
            foreach (IVFInstrument instrument in InstrumentInUseList)
            {
                string instrErrorMsg;
                if (!instrument.CheckInstrumentRevision(true, out instrErrorMsg))
                {
                    errorMsg += instrErrorMsg + "\n";
                    error = true;
                }
            }

            if (error)
            {
                return false;
            }

            return true;
        }
    }
}
