using System;
using System.Collections.Generic;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    /// <summary>
    /// IVFInstrument interface for all instruments derived from VFAgBase.
    /// </summary>
    public interface IVFInstrument 
    {
        #region Properties
        /// <summary>States wheter the instrument instance shall start the connection procedure when sequential instance is created.</summary>
        bool DoNotConnect { get; set; }

        /// <summary>Contains the connection status. which of of true if connected, other wise false</summary>
        bool Connected { get; }

        /// <summary>Options code of the instrument. It shall be an empty string if the options query is not implemented.
        /// The Options property shall be queried after connection and to be reported on connection procedure.</summary>
        string Options { get; }

        /// <summary>Name of the instrument translated from model number (GPIB identification string ending with 'IDN?')</summary>
        string Name { get; }

        /// <summary>Description of the instrument class, hard coded within VF class module Define 'Property Let Description'.</summary>
        string Description { get; set; }

        /// <summary>Address used to connect to the instrument. The address property is a copy of the address param. passed to connect method.</summary>
        string Address { get; set; }

        /// <summary>Defines Connecting timeout.</summary>
        TimeSpan TimeOut { get; set; }

        /// <summary>Unstripped model number reported to 'Connect'. This is the unaltered string reported in response to the query 'IDN?'</summary>
        string Model { get; }

        /// <summary>Instrument VISA manufacturer, reported in response to the query 'IDN?'</summary>
        string Company { get; }

        /// <summary>Driver revision number reported to 'Connect'.</summary>
        string DriverRevision { get; }

        /// <summary>Instrument revision number reported to 'Connect'.</summary>
        string InstrumentRevision { get; }

        /// <summary>A list of required revisions.
        /// Contains the list of revision numbers under which this revision is known to function correctly.
        /// If a driver is passed this list, and the instrument is not one of the revisions in the list, 
        /// the driver shall throw an exception.</summary>
        List<RevisionInfo> RequiredRevisions { get; }

        /// <summary>Instrument's serial number reported to 'Connect'.</summary>
        string SerialNumber { get; }

         /// <summary>Name of the dll containing the COM class definition.</summary>
        string DllName { get; set; }
        #endregion

        #region Function declarations

        /// <summary>Establishes connection with the instrument and configures as required by the driver.</summary>
        void Connect(string address, TimeSpan timeOut, bool queryIdentity, bool performReset);

        /// <summary>Specifies if connection to instrument shall be done in a sequential order or parallel.</summary>
        bool ConnectionCheckSequentialRequired { get; }

        /// <summary>Specifies if connection to instrument can performed if it is needed</summary>
        bool ConnectionOnDemandAllowed { get; }

        ///<summary>Specifies if connection to instrument should be done only at startup of the instrument</summary>
        bool ConnectionAtStartupRequired { get; }

        /// <summary>Resets the instrument to a default known state.</summary>
        void Reset();

        /// <summary>Issues a Device Clear to instrument.</summary>
        void Clear();

        /// <summary>Runs an internal self-test of the instrument. It returns 0 if the instrument passes self-test, 1 if the instrument fails self-test.</summary>
        bool SelfTest();

        /// <summary>Compare the revision number of the instrument, as reported to Connect, with the required revisions.
        /// The revision field of the log level attribute is used to return the list of required revision revisions.</summary>
        bool CheckInstrumentRevision(bool showLog, out string errorMsg);

        /// <summary>Gets all required instrument revisions.
        /// To be able to support multiple instruments with the same driver this function shall be implemented.
        /// If multiple instrument models is supported by the driver this function shall be implemented so it'll return all combinations.</summary>
        string[] GetRequiredInstrumentRevisions();

        /// <summary>Gets all required instrument revisions.
        /// To be able to support multiple instruments with the same driver this function shall be implemented.
        /// If multiple instrument models is supported by the driver this function shall be implemented so it'll return all combinations.</summary>
        string[] GetRequiredInstrumentRevisions(string model);

        /// <summary>Public identification query method.</summary>
        bool Identify();

        /// <summary>Disconnects from the instrument.</summary>
        void Disconnect();

        /// <summary>Clear remaining errors from instrument's error queue. 
        /// This method can be optionally called for instruments that require error queue clearance before proceeds further after Connect.</summary>
        void ClearErrorQueue();

        ///<summary> Checks for errors. 
        /// This method can be optionally called for instruments that are not able to perform error checks for discreet GPIB commands.
        /// For some instruments this will return without doing anything.</summary>
        void CheckForError();

        /// <summary>Gets settings related to GUI, i.E 
        /// instrument address
        /// instrument description/text,
        /// instrument timeout etc..
        /// </summary>        
        bool GetSettings(string registryParentKey);

        /// <summary>Stores settings related to GUI, i.E
        /// instrument address
        /// instrument description/text,
        /// instrument timeout etc..
        /// </summary>        
        bool StoreSettings(string registryParentKey);
        #endregion
    }
}
