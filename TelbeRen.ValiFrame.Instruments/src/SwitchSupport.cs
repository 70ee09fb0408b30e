using System;
using System.Collections.Generic;
using TelbeRen.ValiFrame.Base.Drawing;
using System.Xml;

namespace TelbeRen.ValiFrame.Instruments
{
	/// <summary>
	/// Pairs a switch frame index with the switch module types it holds. The module array is kept
	/// as given, not copied.
	/// </summary>
	public struct VFSwitchFrame
	{
		private int m_FrameIndex;
		public int FrameIndex { get { return m_FrameIndex; } }

		private VFSwitchTypeE[] m_Modules;
		public VFSwitchTypeE[] Modules { get { return m_Modules; } }

		public VFSwitchFrame(int frameIndex, params VFSwitchTypeE[] modules)
		{
			m_FrameIndex = frameIndex;
			m_Modules = modules;
		}

	}

	/// <summary>
	/// One pair of connector names that a switch can join internally.
	/// </summary>
	public class SwitchConnection
	{
		public string Connection1Name;
		public string Connection2Name;

		public SwitchConnection(string name1, string name2)
		{
			Connection1Name = name1;
			Connection2Name = name2;
		}
	}

	/// <summary>
	/// An instrument or switch with its connector names and the internal connections it can make.
	/// </summary>
	public class InstrumentStruct
	{
		public string Name;
		public string[] Connectors;
		public List<SwitchConnection> PossibleSwitchConnectionsList = new List<SwitchConnection>();
	}

	/// <summary>
	/// A fixed cable between two connectors. Start and end are treated as the same when searching.
	/// </summary>
	public class ConnectionStruct
	{
		public string StartInstrument;
		public string StartConnector;
		public string EndInstrument;
		public string EndConnector;
	}

	/// <summary>
	/// Keeps the fixed cabling and the switch capabilities, finds switch routes between connectors,
	/// and sets the switch modules per transaction.
	/// </summary>
	public class SwitchSupport
	{
		private List<InstrumentStruct> m_InstrumentList;
		private List<ConnectionStruct> m_ConnectionList;
		private List<SwitchPath> m_SwitchPathList;
		private List<string> m_SwitchPathStrings;
		private List<string> m_VisitedConnectors = new List<string>();
		protected IVFSwitch m_SwitchSystem;


		/// <summary>
		/// //If connection- list is empty, the 'SwitchSupport'-system is not initialized  !
		/// </summary>
		public bool IsInitialized
		{
			// Tells only whether connections are listed; instruments are not checked.
			get { return m_ConnectionList.Count > 0; }
		}

		public SwitchSupport()
		{
			m_InstrumentList = new List<InstrumentStruct>();
			m_ConnectionList = new List<ConnectionStruct>();
			m_SwitchPathList = new List<SwitchPath>();
			m_SwitchPathStrings = new List<string>();
		}

		public string[] SwitchPathStrings
		{
			// Returns a copy, so callers cannot change the log of switch settings sent by the last
			// EndTransaction.
			get { return m_SwitchPathStrings.ToArray(); }
		}

		/// <summary>
		/// Creates new switch related lists from new VF drawing objects configuration
		/// </summary>
		/// <param name="objectList"></param>
		public void UpdateSwitchListsNew(VFDrawingObjectList objectList)
		{
			// Before an experiment configuration is started, the switch settings are actualized in the following way.
			// All hard wired connections are measured which are listed in the SwitchSupport.
			// All connections are listed by their connector names 'conn1' and 'conn2'.
			// The possible connector connections are managed inside the switch support in 'InstrumentList.PossibleSwitchConnectionsList'
			// During the configuration, a defined connector connection is made by the function
			// 'SwitchSupport.MakeConnectionNew(startInstrument, startConnector, endInstrument, endConnector)'.
			// If a physical switch module is addressed within this connection chain, then it is registered automatically in the switch
			// support's SwitchPathList !

			// At the EndTransaction-call, all switch relevant modules are set !!!

			List<VFConnection> connections = LookForAllConnectionsIn(objectList);
			List<VFDrawingInstrument> instruments = LookForAllInstrumentsIn(objectList);

			// Throws away earlier lists entirely, including anything loaded from a config file.
			// m_SwitchPathStrings is kept.
			m_InstrumentList = new List<InstrumentStruct>();
			m_ConnectionList = new List<ConnectionStruct>();
			m_SwitchPathList = new List<SwitchPath>();

			foreach (VFDrawingInstrument instrument in instruments)
			{
				// Instruments with no own connection points, such as switch headers, are left out
				// and so can never be reached as a hop.
				if (instrument.OwnConnectionPoints.Count > 0) //don't take the switch headers into account
				{
					InstrumentStruct instrumentStruct = new InstrumentStruct();
					instrumentStruct.Name = instrument.Name;
					instrumentStruct.Connectors = new string[instrument.OwnConnectionPoints.Count];
					for (int i = 0; i < instrument.OwnConnectionPoints.Count; i++)
					{
						instrumentStruct.Connectors[i] = instrument.OwnConnectionPoints[i].Name;
					}
					instrumentStruct.PossibleSwitchConnectionsList = new List<SwitchConnection>();
					// Possible connections come from all connection points, including nested ones,
					// but the Connectors array lists only the own ones.
					foreach (VFConnectionPoint cp in instrument.AllConnectionPoints)
					{
						foreach (VFConnectionPoint possibleCp in cp.PossibleConnections)
						{
							instrumentStruct.PossibleSwitchConnectionsList.Add(new SwitchConnection(cp.Name, possibleCp.Name));
						}
					}
					m_InstrumentList.Add(instrumentStruct);
				}
			}

			foreach (VFConnection connection in connections)
			{
				ConnectionStruct connectionStruct = new ConnectionStruct();
				connectionStruct.StartInstrument = connection.Point1.OwnerName;
				connectionStruct.StartConnector = connection.Point1.Name;
				connectionStruct.EndInstrument = connection.Point2.OwnerName;
				connectionStruct.EndConnector = connection.Point2.Name;
				m_ConnectionList.Add(connectionStruct);
			}

		}


		/// <summary>
		/// //Read connection and instrument information from system configuration file
		/// </summary>
		public void ReadConfigFile(string file)
		{
			// Adds to the existing lists rather than replacing them, so calling it twice
			// duplicates entries.
			InstrumentStruct instrumentStruct;

			XmlDocument xDoc = new XmlDocument();
			xDoc.Load(file);
			XmlNodeList nodeList = xDoc.GetElementsByTagName("ArrayOfInstruments");
			// Expects an ArrayOfInstruments element. If it is missing, nodeList[0] is null and the
			// cast leads to a NullReferenceException.
			XmlNodeList xmll = ((XmlElement)nodeList[0]).GetElementsByTagName("Instrument");
			foreach (XmlElement elem in xmll)
			{
				instrumentStruct = new InstrumentStruct();

				XmlNodeList xmlNodeName = elem.GetElementsByTagName("Name");
				instrumentStruct.Name = xmlNodeName[0].InnerText;
				// GetElementsByTagName searches all descendants, so a "Name" nested under
				// Connector is also found at line 492, and element 0 is taken.
				XmlNodeList xmlNodeConnector = elem.GetElementsByTagName("Connector");
				int index = 0;
				instrumentStruct.Connectors = new string[xmlNodeConnector.Count];
				foreach (XmlElement _elem in xmlNodeConnector)
				{
					xmlNodeName = _elem.GetElementsByTagName("Name");
					instrumentStruct.Connectors[index] = xmlNodeName[0].InnerText;
					index++;
				}
				XmlNodeList xmlNodePossibleConnections = elem.GetElementsByTagName("PossibleConnection");
				foreach (XmlElement _elem in xmlNodePossibleConnections)
				{
					SwitchConnection sc = new SwitchConnection("", "");
					xmlNodeName = _elem.GetElementsByTagName("Conn1");

					sc.Connection1Name = xmlNodeName[0].InnerText;

					xmlNodeName = _elem.GetElementsByTagName("Conn2");
					sc.Connection2Name = xmlNodeName[0].InnerText;

					instrumentStruct.PossibleSwitchConnectionsList.Add(sc);
				}
				m_InstrumentList.Add(instrumentStruct);
			}

			//***now the connections:
			ConnectionStruct connectonStruct;

			XmlNodeList xmlNodeConnections = xDoc.GetElementsByTagName("ArrayOfConnections");
			XmlNodeList xmllConnections = ((XmlElement)xmlNodeConnections[0]).GetElementsByTagName("Connection");
			foreach (XmlElement elem in xmllConnections)
			{
				connectonStruct = new ConnectionStruct();

				// Each Connection needs at least two InstrumentOrSwitch and two
				// InstrumentOrSwitchConnector elements; element 0 is the start and element 1 the
				// end.
				XmlNodeList xmlNameInstrument = elem.GetElementsByTagName("InstrumentOrSwitch");
				XmlNodeList xmlNameConnector = elem.GetElementsByTagName("InstrumentOrSwitchConnector");
				connectonStruct.StartInstrument = xmlNameInstrument[0].InnerText;
				connectonStruct.StartConnector = xmlNameConnector[0].InnerText;
				connectonStruct.EndInstrument = xmlNameInstrument[1].InnerText;
				connectonStruct.EndConnector = xmlNameConnector[1].InnerText;

				m_ConnectionList.Add(connectonStruct);
			}


		}

		/// <summary>
		/// Searches for a switch connection which belongs to the connectors passed as arguments
		/// and then stores this switch connection in the 'switchConnectionList' automatically
		/// At the end of the configuration 'EndTransaction' sets automatically the switch system
		/// </summary>
		/// <param name="startInstrument"></param>
		/// <param name="startConnector"></param>
		/// <param name="endInstrument"></param>
		/// <param name="endConnector"></param>
		public void MakeConnectionNew(string startInstrument, string startConnector, string endInstrument, string endConnector)
		{
			m_VisitedConnectors.Clear();
			if (!CheckConnection(startInstrument, startConnector, endInstrument, endConnector))
			{
				throw new Exception("MakeConnection of: " + startInstrument + ", " + startConnector + ", "
										 + endInstrument + ", " + endConnector + " not found in the SwitchSupport lists");
			}
		}

		/// <summary>
		/// Coordinates the switch settings
		/// </summary>
		public void BeginTransaction()
		{
			// Starts a new set of routes. Paths added without this call are mixed with older ones.
			m_SwitchPathList.Clear();
		}

		/// <summary>
		/// Sets all entries into the switch modules
		/// </summary>
		public void EndTransaction()
		{
			int switchBits;

			// Check to see the switch system is consistent
			CheckConfiguration();
			m_SwitchPathStrings.Clear();

			// Each pass removes every entry for one slot. For a multi-path slot all are removed at
			// once; for a simple one only the first is removed.
			while (m_SwitchPathList.Count > 0) // get all configurations for one switch
			{
				int slotNo = m_SwitchPathList[0].SlotNo;
				if (m_SwitchPathList[0].SwitchNo > 0) // multiple path switch
				{
					byte bits = 0;

					// Walks backwards so RemoveAt does not shift the indices still to be read.
					for (int i = m_SwitchPathList.Count - 1; i >= 0; i--) // list has to be cleaned of bordering nonswitching paths
					{
						if (m_SwitchPathList[i].SlotNo == slotNo)
						{
							// Path 2 sets bit SwitchNo-1; any other path leaves it 0. E.g. switch
							// 1 on path 2 and switch 3 on path 2 give bits 0b101 = 5.
							if (m_SwitchPathList[i].Path == 2)
							{
								int shift = m_SwitchPathList[i].SwitchNo - 1;
								// The byte cast drops switch numbers above 8.
								bits = (byte)(bits | (1 << shift));
							}
							m_SwitchPathList.RemoveAt(i);

						}

					}

					switchBits = bits;
				}
				else
				{
					// For a single switch the path number is sent as it is.
					switchBits = m_SwitchPathList[0].Path;
					m_SwitchPathList.RemoveAt(0);
				}
				// also in switch module(s)
				m_SwitchSystem.SetSwitch(slotNo - 1, switchBits); //-1 is necessary because the 'Scope-Instrument-Slot'-addresses begins with 1 but the hardware-switch module wars designed to begin with 0
				m_SwitchPathStrings.Add("Slot " + slotNo + "; Path " + switchBits);
			}
		}

		public void RemoveConnection(string startInstrument, string startConnector, string endInstrument, string endConnector)
		{
			// Matches only in the stored direction and removes only the first matching entry.
			for (int i = 0; i < m_ConnectionList.Count; i++)
			{
				if ((m_ConnectionList[i].StartInstrument == startInstrument) && (m_ConnectionList[i].StartConnector == startConnector) &&
					 (m_ConnectionList[i].EndInstrument == endInstrument) && (m_ConnectionList[i].EndConnector == endConnector))
				{
					m_ConnectionList.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Both connectors must already be defined on known instruments, otherwise this throws
		/// before anything is added.
		/// </summary>
		public void AddConnection(string startInstrument, string startConnector, string endInstrument, string endConnector)
		{
			CheckConnectorIsDefined(startInstrument, startConnector);
			CheckConnectorIsDefined(endInstrument, endConnector);

			ConnectionStruct connectionStruct = new ConnectionStruct();
			connectionStruct.StartInstrument = startInstrument;
			connectionStruct.StartConnector = startConnector;
			connectionStruct.EndInstrument = endInstrument;
			connectionStruct.EndConnector = endConnector;
			m_ConnectionList.Add(connectionStruct);
		}

		public void AddInstrument(string instrumentName, string[] connectorNames, List<SwitchConnection> possibleConnectionList)
		{
			InstrumentStruct instrumentStruct = new InstrumentStruct();

			instrumentStruct.Name = instrumentName;
			// Keeps the caller's array and list by reference.
			instrumentStruct.Connectors = connectorNames;
			instrumentStruct.PossibleSwitchConnectionsList = possibleConnectionList;
			m_InstrumentList.Add(instrumentStruct);

		}
		public void RemoveInstrument(string instrumentName)
		{
			for (int i = 0; i < m_InstrumentList.Count; i++)
			{
				if (m_InstrumentList[i].Name == instrumentName)
				{
					m_InstrumentList.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Re-targets the first cable touching the start connector, on whichever end it appears. If
		/// there is none, a new cable is added.
		/// </summary>
		public void ChangeConnection(string startInstrumentName, string startConnector, string newEndInstrument,
				string newEndConnector)
		{
			CheckConnectorIsDefined(startInstrumentName, startConnector);
			CheckConnectorIsDefined(newEndInstrument, newEndConnector);

			int i = 0;

			for (i = 0; i < m_ConnectionList.Count; i++)
			{
				if (m_ConnectionList[i].StartInstrument == startInstrumentName &&
					 m_ConnectionList[i].StartConnector == startConnector)
				{
					m_ConnectionList[i].EndInstrument = newEndInstrument;
					m_ConnectionList[i].EndConnector = newEndConnector;
					break;
				}
				if (m_ConnectionList[i].EndInstrument == startInstrumentName &&
					 m_ConnectionList[i].EndConnector == startConnector)
				{
					m_ConnectionList[i].StartInstrument = newEndInstrument;
					m_ConnectionList[i].StartConnector = newEndConnector;
					break;
				}
			}
			// i reaches Count only when the loop ran to the end without a break.
			if (i == m_ConnectionList.Count)
			{
				ConnectionStruct conStruct = new ConnectionStruct();
				conStruct.StartInstrument = startInstrumentName;
				conStruct.StartConnector = startConnector;
				conStruct.EndInstrument = newEndInstrument;
				conStruct.EndConnector = newEndConnector;
				m_ConnectionList.Add(conStruct);
			}
		}

		public void SetSwitch(IVFSwitch switchDriver)
		{
			m_SwitchSystem = switchDriver;
		}

		/// <summary>
		/// Depth-first search. It follows the first cable from the connector, then tries each
		/// internal switch connection of the instrument reached and recurses. Switch paths are
		/// recorded only on the successful branch, ordered from the destination back.
		/// </summary>
		private bool CheckConnection(string inInstrument, string inConnector, string endInstrument, string endConnector)
		{
			// build the whole 'hardware'-connections list from the .ioconfig-file ('ConnectionList');
			//If the measurement reaches the switch input, then look if there is output according to the switch input which leads with one or several connections finally again to a wished hardware output ('SwitchPathList');

			// a connector already explored in this search cannot lead anywhere new
			string visitedKey = inInstrument + "\n" + inConnector;
			if (m_VisitedConnectors.Contains(visitedKey))
			{
				return false;
			}
			m_VisitedConnectors.Add(visitedKey);

			// take the first available hardware connection into account ...
			string foundConnection = null;
			string foundConnector = null;

			// Only the first cable touching a connector is used, even if several exist.
			foreach (ConnectionStruct connectionStruct in m_ConnectionList)
			{
				if (connectionStruct.StartInstrument == inInstrument && connectionStruct.StartConnector == inConnector)
				{
					foundConnection = connectionStruct.EndInstrument;
					foundConnector = connectionStruct.EndConnector;
					break;
				}
				if (connectionStruct.EndInstrument == inInstrument && connectionStruct.EndConnector == inConnector)
				{
					foundConnection = connectionStruct.StartInstrument;
					foundConnector = connectionStruct.StartConnector;
					break;
				}
			}
			if (foundConnection == null)
			{
				return false;
			}
			if (foundConnection == endInstrument && foundConnector == endConnector)
			{
				return true;
			}

			InstrumentStruct instrumentStruct = new InstrumentStruct();

			foreach (InstrumentStruct iStruct in m_InstrumentList)
			{
				if (iStruct.Name == foundConnection)
				{
					instrumentStruct = iStruct;
					break;
				}
			}
			// The default InstrumentStruct has a null Name, which marks "not found".
			if (instrumentStruct.Name != null) //it wasn't found otherwise
			{
				// ... in the next step, check if the currently found instrument is a switch module
				// whether there is another connection of this switch
				foreach (SwitchConnection sc in instrumentStruct.PossibleSwitchConnectionsList)
				{
					// Empty stays the marker for "this switch connection does not touch the
					// connector".
					string otherConnection = "";
					if (sc.Connection1Name == foundConnector)
					{
						otherConnection = sc.Connection2Name;
					}
					else if (sc.Connection2Name == foundConnector)
					{
						otherConnection = sc.Connection1Name;
					}


					// ... if there is another connection of this switch, look if it leads finally to the wished endInstrument-endConnector- destination
					if ((otherConnection != "") &&
						 (CheckConnection(instrumentStruct.Name, otherConnection, endInstrument, endConnector)))
					{
						AddSwitchPath(instrumentStruct, sc);
						return true;
					}
				}
			}
			else
			{
				return false;
			}
			return false;
		}

		/// <summary>
		/// Slot is the single digit after the last "Slot" in the name, e.g. "...Slot3" gives 3.
		/// Slots 10 and up cannot be written this way. A name without "Slot" reads from index 3.
		/// </summary>
		private void AddSwitchPath(InstrumentStruct instrument, SwitchConnection switchConnection)
		{
			// ...common switch should be with a string as: 'o3' for connector 3. Multiple-path switch should have a string as: 'o2_1' for 'switch no 1/path 2'

			int slotNo;
			try
			{
				slotNo = Convert.ToInt32(instrument.Name.Substring(instrument.Name.LastIndexOf("Slot") + 4, 1));

			}
			catch
			{
				throw new Exception("Wrong definition of the Switch");
			}
			int pathNo;
			int switchNo;


			//cut out the last substring after the dot ...

			string conn1 = switchConnection.Connection1Name;
			string conn2 = switchConnection.Connection2Name;
			// Drops any prefix up to the last dot, e.g. "A.B.o2_1" becomes "o2_1".
			if (conn1.Contains("."))
			{
				conn1 = conn1.Substring(conn1.LastIndexOf(".") + 1);
			}
			if (conn2.Contains("."))
			{
				conn2 = conn2.Substring(conn2.LastIndexOf(".") + 1);
			}

			string pathInfo = conn1;
			// Whichever side starts with 'o' gives the path, with conn1 checked first. Anything
			// after '#' is ignored.
			if (conn1.StartsWith("o"))
			{
				pathInfo = conn1.Substring(1);
			}
			else if (conn2.StartsWith("o"))
			{
				pathInfo = conn2.Substring(1);
			}
			else
			{
				throw new Exception("Wrong definition of the Switch");
			}
			if (pathInfo.Contains("#"))
			{
				pathInfo = pathInfo.Substring(0, pathInfo.IndexOf("#"));
			}
			// "o3" gives path 3 on switch 0 (a simple switch). "o2_1" gives path 2 on switch 1 (a
			// multi-path switch).
			if (pathInfo.IndexOf("_") == -1)
			{
				try
				{
					pathNo = Convert.ToInt32(pathInfo);
				}
				catch
				{
					throw new Exception("Wrong definition of the Switch");
				}
				switchNo = 0;
			}
			else
			{
				try
				{
					pathNo = Convert.ToInt32(pathInfo.Substring(0, pathInfo.IndexOf("_")));
				}
				catch
				{
					throw new Exception("Wrong definition of the Switch");
				}
				pathInfo = pathInfo.Substring(pathInfo.IndexOf("_") + 1);
				try
				{
					switchNo = Convert.ToInt32(pathInfo.Substring(0));
				}
				catch
				{
					throw new Exception("Wrong definition of the Switch");
				}
			}
			SwitchPath switchPath;
			switchPath.SlotNo = slotNo;
			switchPath.SwitchNo = switchNo;
			switchPath.Path = pathNo;
			m_SwitchPathList.Add(switchPath);
		}

		/// <summary>
		/// Throws if two entries for the same slot and switch ask for different paths. Exact
		/// duplicates are allowed.
		/// </summary>
		private void CheckConfiguration()
		{
			// j is never advanced, so every entry is compared with all entries from index 1 on,
			// itself included; comparing with itself never differs.
			int j = 1;
			foreach (SwitchPath switchPath in m_SwitchPathList)
			{
				for (int i = j; i < m_SwitchPathList.Count; i++)
				{
					if (switchPath.SlotNo == m_SwitchPathList[i].SlotNo &&
						 switchPath.SwitchNo == m_SwitchPathList[i].SwitchNo &&
						 (switchPath.Path != m_SwitchPathList[i].Path))
					{
						throw new Exception("The switch in the slot number " + switchPath.SlotNo + " was already set to another path");
					}
				}
			}
		}

		/// <summary>
		/// Throws when the instrument or the connector is unknown. When names repeat, only the
		/// first instrument with that name is checked.
		/// </summary>
		private void CheckConnectorIsDefined(string instrumentName, string connectorName)
		{
			foreach (InstrumentStruct instrumentStruct in m_InstrumentList)
			{
				if (instrumentStruct.Name == instrumentName)
				{
					foreach (string str in instrumentStruct.Connectors)
					{
						if (str == connectorName)
						{
							return;
						}
					}
					throw new Exception("The Connector " + connectorName + " in the instrument " + instrumentName + " is not defined");

				}
			}
			throw new Exception("The instrument " + instrumentName + " is not defined");
		}

		/// <summary>
		/// looks for all Instrument including embedded Instruments like Switches etc.
		/// </summary>
		/// <param name="drawingObjectList"></param>
		/// <returns>a list of all drawn instruments</returns>
		private List<VFDrawingInstrument> LookForAllInstrumentsIn(VFDrawingObjectList drawingObjectList)
		{
			List<VFDrawingInstrument> foundInstruments = new List<VFDrawingInstrument>();
			foreach (VFDrawingObject obj in drawingObjectList.DrawingObjects)
			{
				if ((obj is VFDrawingInstrument) && (!(obj is VFConnectionPoint)))
				{
					foundInstruments.Add(obj as VFDrawingInstrument);
					foreach (VFDrawingInstrument instr in LookForAllInstrumentsIn((obj as VFDrawingInstrument).DrawingObjects))
					{
						foundInstruments.Add(instr);
					}
				}
			}
			return foundInstruments;
		}

		/// <summary>
		/// Looks for all connections including those inside embedded Instruments like Switches etc.
		/// </summary>
		/// <param name="drawingObjectList"></param>
		/// <returns>a list of all connections</returns>
		private List<VFConnection> LookForAllConnectionsIn(VFDrawingObjectList drawingObjectList)
		{
			List<VFConnection> foundConnections = new List<VFConnection>();

			foreach (VFDrawingObject obj in drawingObjectList.DrawingObjects)
			{
				if (obj is VFConnection)
				{
					foundConnections.Add(obj as VFConnection);
				}
				else if (obj is VFDrawingInstrument)
				{
					foundConnections.AddRange(LookForAllConnectionsIn((obj as VFDrawingInstrument).DrawingObjects));
				}
			}
			return foundConnections;
		}

	}

}
