using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Keysight.Velmevio.Apps.UsbTypeCIaController.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using N7018ATypeCPdo = Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCPdo;

using AdcChannel = Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.N7018ADriver.AdcChannel;
using ConfigChannel = Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.ConfigChannel;
using ConnectionSettings = Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCTestController.ConnectionSettings;
using DataRole = Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.DataRole;
using DataStatus = Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCTestController.DataStatus;
using LfpsOutputSelection = Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCTestController.LfpsOutputSelection;
using OperatingMode = Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.OperatingMode;
using PowerRole = Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.PowerRole;
using Status = Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCTestController.Status;
using SupplyType = Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCPdo.SupplyType;
using UsbSpeedCapability = Keysight.Velmevio.Apps.UsbTypeCIaController.N7018A.TypeCTestController.UsbSpeedCapability;


namespace Keysight.Velmevio.Apps.UsbTypeCIaController.ViewModels
{
	internal class MainViewModel : ViewModelBase
	{
		public MainViewModel()
		{
			DeviceConnectCmd = new RelayCommand(ConnectToN7018A);
			EstablishConnectionCmd = new RelayCommand(EstablishConnection);
			// The command clears the PDO list. SetupPowerContract calls BreakConnection with false
			// instead, so the offered PDOs survive a renegotiation.
			BreakConnectionCmd = new RelayCommand(() => BreakConnection(clearPdoList: true));
			RefreshPdoListCmd = new RelayCommand(UpdateSelectablePdos);
			SelectPdoCmd = new RelayCommand<N7018ATypeCPdo>(SelectPdo);
			SetupPowerContractCmd = new RelayCommand(SetupPowerContract);
			RefreshStatusCmd = new RelayCommand(ReadTypeCStatus);
			SendLfpsPingCmd = new RelayCommand(SendLfpsPing);
			SendLfpsWarmResetCmd = new RelayCommand(SendLfpsWarmReset);
			ToggleLfpsPollingCmd = new RelayCommand(ToggleLfpsPolling);

			// The starting target matches the 5V fixed default PDOs below, so the status shows
			// green until another contract is requested.
			DesiredPdo = new N7018ATypeCPdo(5M, 5M, 3M, SupplyType.Fixed);
		}

		public void SetReferences(MainModel model)
		{
			// Save off reference to main model
			mainModel = model;

			// Register event handlers
			mainModel.ControllerConnectionChanged += ViewModel_ControllerConnectionChanged;
			mainModel.MessageLogged += ViewModel_MessageLogged;
		}

		/// <summary>
		/// Status is read only after a successful connect, so start-up without a controller leaves
		/// the default display values.
		/// </summary>
		public void ApplicationShown()
		{
			// Connect to controller automatically if able
			ConnectToN7018A();

			// If device connected, refresh status
			if (mainModel.ControllerConnected())
			{
				ReadTypeCStatus();
			}
		}

		#region Device Connection

		public RelayCommand DeviceConnectCmd { get; private set; }
		public RelayCommand EstablishConnectionCmd { get; private set; }
		public RelayCommand BreakConnectionCmd { get; private set; }
		public RelayCommand RefreshPdoListCmd { get; private set; }
		public RelayCommand<N7018ATypeCPdo> SelectPdoCmd { get; private set; }
		public RelayCommand SetupPowerContractCmd { get; private set; }
		public RelayCommand RefreshStatusCmd { get; private set; }
		public RelayCommand SendLfpsPingCmd { get; private set; }
		public RelayCommand SendLfpsWarmResetCmd { get; private set; }
		public RelayCommand ToggleLfpsPollingCmd { get; private set; }

		private void ConnectToN7018A()
		{
			// IsConnected is assigned inside the wait-cursor action. Both settings groups are
			// still read from the model whether or not the connect call succeeded.
			WaitCursorExecuteAction(() => IsConnected = mainModel.ConnectToController());
			// Selected settings are seeded from the controller at connect, so the UI tabs start
			// from the current hardware state.
			SetSelectedConnectionSettings(mainModel.GetConnectionSettings());
			SetConfiguredConnectionSettings(mainModel.GetConnectionSettings());
		}

		private void EstablishConnection()
		{
			// Save off whether or not we had an established connection (otherwise
			// we don't attempt to re-establish it later if something cancels the
			// operation.
			bool hadPreviousConnection = mainModel.ReadConfigChannelIsConnected();

			// Break any prior connection and clear out any PDOs that were acquired
			BreakConnection();

			// Check to make sure backpowered if attempting to be the provider
			bool readyForNewConnection = false;
			// Only a provider outside USB Source demo asks for the external supply. Cancelling
			// leaves readyForNewConnection false, and the prior connection is restored only if one
			// existed before.
			if (SelectedPowerRole == PowerRoleOption.Provider && SelectedOperatingMode != OperatingModeOption.UsbSourceDemo)
			{
				var promptText = $"Set external supply to 5V before proceeding";
				var promptCaption = "Setup External Power Source";
				// Any result other than OK, including closing the box, counts as a cancel.
				readyForNewConnection = (MessageBox.Show(promptText, promptCaption, MessageBoxButton.OKCancel) == MessageBoxResult.OK);
			}
			else
			{
				// Not a provider, so no check needed
				readyForNewConnection = true;
			}

			if (readyForNewConnection)
			{
				// Start the connection process with the settings acquired from the tabs on the UI
				ConfigChannel configChannel = ConvertToConfigChannel(SelectedConfigChannel);
				PowerRole powerRole = ConvertToPowerRole(SelectedPowerRole);
				DataRole dataRole = ConvertToDataRole(SelectedDataRole);
				OperatingMode mode = ConvertToOpMode(SelectedOperatingMode);

				// Establish a connection in manner that restores the full-direction
				// power contract (i.e., 5V) for safety
				WaitCursorExecuteAction(() => mainModel.EstablishConnection(configChannel, powerRole, dataRole, mode, ForceSbuLineReversal));
				// The configured settings are read back from the model after the attempt, so the
				// display reflects what the controller accepted rather than the UI selection.
				SetConfiguredConnectionSettings(mainModel.GetConnectionSettings());

				// Having established a connection, clear out the old list,
				ClearSelectablePdos();

				// Reset vars related to PDO selection
				DesiredPdo = new N7018ATypeCPdo(5M, 5M, 3M, SupplyType.Fixed);

				// Wait until we're done before updating what the current power role is - otherwise
				// we may trigger one of the power contract negotiations on the local end when not expected
				DutPowerRole = (SelectedPowerRole == PowerRoleOption.Consumer) ? PowerRoleOption.Provider : PowerRoleOption.Consumer;

				// If establishing connection for USB Source demo, set DUT as consumer.
				// Technically DRD is allowed, but note that the demo won't work with a PC
				// connected because it stops the background Type-C Manager (required to
				// restart the "first mate" state machine).
				if (SelectedOperatingMode == OperatingModeOption.UsbSourceDemo)
				{
					// USB Source demo overrides the inverse rule above and always treats the DUT
					// as the consumer.
					DutPowerRole = PowerRoleOption.Consumer;
				}
			}
			else
			{
				// The connected state was captured before BreakConnection, because after the break
				// the controller would always report no connection.
				if (hadPreviousConnection)
				{
					// Re-establish connection settings active prior
					mainModel.ReEstablishLastConnection();
				}
			}
		}

		/// <summary>
		/// Breaks the connection with the DUT
		/// </summary>
		/// <param name="clearPdoList">Whether or not to clear the PDO list</param>
		private void BreakConnection(bool clearPdoList = true)
		{
			if (clearPdoList)
			{
				ClearSelectablePdos();
			}
			WaitCursorExecuteAction(() => mainModel.BreakConnection());
		}

		/// <summary>
		/// Gets or sets whether or not the N564XA SBU lines are reversed
		/// </summary>
		public bool ForceSbuLineReversal
		{
			get
			{
				return forceSbuLineReversal;
			}
			set
			{
				Set(() => ForceSbuLineReversal, ref forceSbuLineReversal, value);
			}
		}

		/// <summary>
		/// Gets or sets if the driver DLL has been connected
		/// </summary>
		public bool DriverConnected
		{
			get
			{
				return driverConnected;
			}
			set
			{
				Set(() => DriverConnected, ref driverConnected, value);
			}
		}

		/// <summary>
		/// Gets or sets if a Type-C connection has been made
		/// </summary>
		public bool TypeCConnected
		{
			get
			{
				return typeCConnected;
			}
			set
			{
				Set(() => TypeCConnected, ref typeCConnected, value);
			}
		}
		#endregion


		#region PDO Selection
		/// <summary>
		/// Updates list of PDOs read from Source Capabilities message
		/// </summary>
		public void UpdateSelectablePdos()
		{
			// Clear out old list
			ClearSelectablePdos();

			// Read New List
			IEnumerable<N7018ATypeCPdo> updatedPdoList = mainModel.ReadSelectablePdos();

			// Update collection used by GUI
			foreach (N7018ATypeCPdo pdo in updatedPdoList)
			{
				mAvailablePdos.Add(pdo);
			}
		}

		/// <summary>
		/// Clears out the list of selectable PDOs
		/// </summary>
		public void ClearSelectablePdos()
		{
			mAvailablePdos.Clear();
		}

		/// <summary>
		/// Sets the selected PDO
		/// </summary>
		/// <param name="pdo">PDO to select</param>
		public void SelectPdo(N7018ATypeCPdo pdo)
		{
			// A null PDO is ignored, because the SelectedPdo setter dereferences the value to fill
			// the display strings.
			if (pdo is object)
			{
				SelectedPdo = pdo;
			}
		}

		/// <summary>
		/// Sets up the power contract with the current PDO selection
		/// </summary>
		public void SetupPowerContract()
		{
			// No action if we have no connection
			if (!mainModel.ReadConfigChannelIsConnected())
			{
				// Without a Type-C connection there is no contract to renegotiate, so DesiredPdo
				// and the PDO list are left untouched.
				return;
			}

			// Save off the current selection
			DesiredPdo = SelectedPdo;

			// Break any prior connection, but don't clear out the available PDO list so we can
			// keep the desired PDOs
			BreakConnection(clearPdoList: false);

			bool readyForNewConnection = false;
			// The role is read from the controller's configured settings, not from the UI
			// selection, which may have been changed since the connection was made.
			if (mainModel.GetConnectionSettings().PowerRole == PowerRole.Provider)
			{
				// The prompt asks for the selected PDO's minimum voltage. A provider must supply
				// that level externally before the contract is attempted.
				var promptText = $"Set external supply to {SelectedPdo.MinVoltage}V before proceeding";
				var promptCaption = "Setup External Power Source";
				readyForNewConnection = (MessageBox.Show(promptText, promptCaption, MessageBoxButton.OKCancel) == MessageBoxResult.OK);
			}
			else
			{
				// As a consumer, N7018A will always be able to handle the desired power config.
				readyForNewConnection = true;
			}

			if (readyForNewConnection)
			{
				// Attempt a power contract with this PDO setting
				bool success = mainModel.AttemptContractWithPdo(SelectedPdo, RequestCurrent);

				// Update the established contract
				if (success)
				{
					// EstablishedPdo is updated only on success; on failure it keeps the previous
					// contract until the next status read.
					EstablishedPdo = SelectedPdo;
				}
			}
			else
			{
				// A cancelled prompt restores the connection broken above, but the PDO list is
				// kept and EstablishedPdo is not changed.
				mainModel.ReEstablishLastConnection();
			}
		}

		/// <summary>
		/// Gets or sets the currently selected PDO
		/// </summary>
		public N7018ATypeCPdo SelectedPdo
		{
			get
			{
				return mSelectedPdo;
			}
			set
			{
				// Set returns false when the same instance is assigned again, so the display
				// strings update only on a change.
				bool success = Set(() => SelectedPdo, ref mSelectedPdo, value);
				if (success)
				{
					// The value must not be null here; only SelectPdo guards against that.
					SelectedMinV = FormatPdoValue(SelectedPdo.MinVoltage);
					SelectedMaxV = FormatPdoValue(SelectedPdo.MaxVoltage);
					SelectedCurrent = FormatPdoValue(SelectedPdo.Current);
					SelectedSupplyType = SelectedPdo.Type.ToString();
				}
			}
		}

		/// <summary>
		/// Gets or sets the currently established PDO
		/// </summary>
		public N7018ATypeCPdo EstablishedPdo
		{
			get
			{
				return mEstablishedPdo;
			}
			set
			{
				// Any non-null PDO works here. ReadTypeCStatus and ResetTypeCStatus assign
				// whatever the model returns, and a null would throw on the next line.
				bool success = Set(() => EstablishedPdo, ref mEstablishedPdo, value);
				if (success)
				{
					EstablishedMinV = FormatPdoValue(EstablishedPdo.MinVoltage);
					EstablishedMaxV = FormatPdoValue(EstablishedPdo.MaxVoltage);
					EstablishedCurrent = FormatPdoValue(EstablishedPdo.Current);
					EstablishedSupplyType = EstablishedPdo.Type.ToString();
				}
			}
		}

		/// <summary>
		/// Gets the desired PDO selected for use in the next power contract
		/// </summary>
		public N7018ATypeCPdo DesiredPdo { get; private set; }

		/// <summary>
		/// Gets or sets the current request (when selecting a PDO)
		/// </summary>
		public decimal RequestCurrent
		{
			get
			{
				return mRequestCurrent;
			}
			set
			{
				bool success = Set(() => RequestCurrent, ref mRequestCurrent, value);
			}
		}

		/// <summary>
		/// Formats and returns the input value as string with one or two decimal places
		/// </summary>
		/// <param name="value">Value to format</param>
		/// <returns>Formatted string</returns>
		private string FormatPdoValue(decimal value)
		{
			return $"{value:0.0#}";
		}

		/// <summary>
		/// Gets the Min V (in volts, formatted for user display) of the currently selected PDO
		/// </summary>
		public string SelectedMinV
		{
			get
			{
				return selectedMinV;
			}
			set
			{
				bool success = Set(() => SelectedMinV, ref selectedMinV, value);
			}
		}

		/// <summary>
		/// Gets the Max V (in volts, formatted for user display) of the currently selected PDO
		/// </summary>
		public string SelectedMaxV
		{
			get
			{
				return selectedMaxV;
			}
			set
			{
				bool success = Set(() => SelectedMaxV, ref selectedMaxV, value);
			}
		}

		/// <summary>
		/// Gets the Current (in amps, formatted for user display) of the currently selected PDO
		/// </summary>
		public string SelectedCurrent
		{
			get
			{
				return selectedCurrent;
			}
			set
			{
				bool success = Set(() => SelectedCurrent, ref selectedCurrent, value);
			}
		}

		/// <summary>
		/// Gets the supply type (e.g., Fixed)
		/// </summary>
		public string SelectedSupplyType
		{
			get
			{
				return selectedSupplyType;
			}
			set
			{
				bool success = Set(() => SelectedSupplyType, ref selectedSupplyType, value);
			}
		}

		/// <summary>
		/// Gets the established Min V (in volts, formatted for user display) of the most recent contract
		/// </summary>
		public string EstablishedMinV
		{
			get
			{
				return establishedMinV;
			}
			set
			{
				bool success = Set(() => EstablishedMinV, ref establishedMinV, value);
			}
		}

		/// <summary>
		/// Gets the established Max V (in volts, formatted for user display) of the most recent contract
		/// </summary>
		public string EstablishedMaxV
		{
			get
			{
				return establishedMaxV;
			}
			set
			{
				bool success = Set(() => EstablishedMaxV, ref establishedMaxV, value);
			}
		}

		/// <summary>
		/// Gets the established Current (in amps, formatted for user display) of the most recent contract
		/// </summary>
		public string EstablishedCurrent
		{
			get
			{
				return establishedCurrent;
			}
			set
			{
				bool success = Set(() => EstablishedCurrent, ref establishedCurrent, value);
			}
		}

		/// <summary>
		/// Gets the established supply type (e.g., Fixed)
		/// </summary>
		public string EstablishedSupplyType
		{
			get
			{
				return establishedSupplyType;
			}
			set
			{
				bool success = Set(() => EstablishedSupplyType, ref establishedSupplyType, value);
			}
		}

		/// <summary>
		/// Gets the request current (in amps, formatted for user display) of the most recent contract
		/// </summary>
		public string EstablishedRequestCurrent
		{
			get
			{
				return establishedRequestCurrent;
			}
			set
			{
				bool success = Set(() => EstablishedRequestCurrent, ref establishedRequestCurrent, value);
			}
		}

		/// <summary>
		/// Gets the available PDOs
		/// </summary>
		public ObservableCollection<N7018ATypeCPdo> AvailablePdos
		{
			get
			{
				return mAvailablePdos;
			}
		}

		/// <summary>
		/// Gets or sets the power role of the DUT
		/// </summary>
		public PowerRoleOption DutPowerRole
		{
			get
			{
				return dutPowerRole;
			}
			set
			{
				Set(() => DutPowerRole, ref dutPowerRole, value);
			}
		}
		#endregion

		#region Conversion Routines
		private ConfigChannel ConvertToConfigChannel(ConfigChannelOption cc)
		{
			if (cc == ConfigChannelOption.CC1)
			{
				return ConfigChannel.CC1;
			}
			else if (cc == ConfigChannelOption.CC2)
			{
				return ConfigChannel.CC2;
			}
			else
			{
				// These conversions cover only the listed enum members, and any other value throws
				// ArgumentException. Adding a member to either enum needs a matching branch in
				// both directions.
				throw new ArgumentException("Unsupported enum conversion");
			}
		}

		private ConfigChannelOption ConvertFromConfigChannel(ConfigChannel cc)
		{
			if (cc == ConfigChannel.CC1)
			{
				return ConfigChannelOption.CC1;
			}
			else if (cc == ConfigChannel.CC2)
			{
				return ConfigChannelOption.CC2;
			}
			else
			{
				throw new ArgumentException("Unsupported enum conversion");
			}
		}

		private PowerRole ConvertToPowerRole(PowerRoleOption pr)
		{
			if (pr == PowerRoleOption.Consumer)
			{
				return PowerRole.Consumer;
			}
			else if (pr == PowerRoleOption.Provider)
			{
				return PowerRole.Provider;
			}
			else
			{
				throw new ArgumentException("Unsupported enum conversion");
			}
		}

		private PowerRoleOption ConvertFromPowerRole(PowerRole pr)
		{
			if (pr == PowerRole.Consumer)
			{
				return PowerRoleOption.Consumer;
			}
			else if (pr == PowerRole.Provider)
			{
				return PowerRoleOption.Provider;
			}
			else
			{
				throw new ArgumentException("Unsupported enum conversion");
			}
		}

		private DataRole ConvertToDataRole(DataRoleOption dr)
		{
			if (dr == DataRoleOption.UFP)
			{
				return DataRole.UFP;
			}
			else if (dr == DataRoleOption.DFP)
			{
				return DataRole.DFP;
			}
			else
			{
				throw new ArgumentException("Unsupported enum conversion");
			}
		}

		private DataRoleOption ConvertFromDataRole(DataRole dr)
		{
			if (dr == DataRole.UFP)
			{
				return DataRoleOption.UFP;
			}
			else if (dr == DataRole.DFP)
			{
				return DataRoleOption.DFP;
			}
			else
			{
				throw new ArgumentException("Unsupported enum conversion");
			}
		}

		private OperatingMode ConvertToOpMode(OperatingModeOption mode)
		{
			if (mode == OperatingModeOption.Usb3_1)
			{
				return OperatingMode.Usb3_1;
			}
			else if (mode == OperatingModeOption.DisplayPort4Lane)
			{
				return OperatingMode.DisplayPort4Lane;
			}
			else if (mode == OperatingModeOption.DisplayPort2_2)
			{
				return OperatingMode.DisplayPort2_2;
			}
			else if (mode == OperatingModeOption.Thunderbolt)
			{
				return OperatingMode.Thunderbolt;
			}
			else if (mode == OperatingModeOption.UsbSourceDemo)
			{
				return OperatingMode.UsbSourceDemo;
			}
			else
			{
				throw new ArgumentException("Unsupported enum conversion");
			}
		}

		private OperatingModeOption ConvertFromOpMode(OperatingMode mode)
		{
			if (mode == OperatingMode.Usb3_1)
			{
				return OperatingModeOption.Usb3_1;
			}
			else if (mode == OperatingMode.DisplayPort4Lane)
			{
				return OperatingModeOption.DisplayPort4Lane;
			}
			else if (mode == OperatingMode.DisplayPort2_2)
			{
				return OperatingModeOption.DisplayPort2_2;
			}
			else if (mode == OperatingMode.Thunderbolt)
			{
				return OperatingModeOption.Thunderbolt;
			}
			else if (mode == OperatingMode.UsbSourceDemo)
			{
				return OperatingModeOption.UsbSourceDemo;
			}
			else
			{
				throw new ArgumentException("Unsupported enum conversion");
			}
		}
		#endregion

		#region Selected Connection Settings
		private void SetSelectedConnectionSettings(ConnectionSettings connectionSettings)
		{
			SelectedConfigChannel = ConvertFromConfigChannel(connectionSettings.ConfigChannel);
			SelectedPowerRole = ConvertFromPowerRole(connectionSettings.PowerRole);
			SelectedDataRole = ConvertFromDataRole(connectionSettings.DataRole);
			SelectedOperatingMode = ConvertFromOpMode(connectionSettings.OperatingMode);
		}

		/// <summary>
		/// Gets or sets the selected configuration channel
		/// </summary>
		public ConfigChannelOption SelectedConfigChannel
		{
			get
			{
				return selectedConfigChannel;
			}
			set
			{
				Set(() => SelectedConfigChannel, ref selectedConfigChannel, value);
			}
		}

		/// <summary>
		/// Gets or sets the selected power role
		/// </summary>
		public PowerRoleOption SelectedPowerRole
		{
			get
			{
				return selectedPowerRole;
			}
			set
			{
				Set(() => SelectedPowerRole, ref selectedPowerRole, value);
			}
		}

		public DataRoleOption SelectedDataRole
		{
			get
			{
				return selectedDataRole;
			}
			set
			{
				Set(() => SelectedDataRole, ref selectedDataRole, value);
			}
		}

		public OperatingModeOption SelectedOperatingMode
		{
			get
			{
				return selectedOperatingMode;
			}
			set
			{
				Set(() => SelectedOperatingMode, ref selectedOperatingMode, value);
			}
		}
		#endregion

		#region Configured Connection Settings
		private void SetConfiguredConnectionSettings(ConnectionSettings connectionSettings)
		{
			ConfiguredConfigChannel = ConvertFromConfigChannel(connectionSettings.ConfigChannel);
			ConfiguredPowerRole = ConvertFromPowerRole(connectionSettings.PowerRole);
			ConfiguredDataRole = ConvertFromDataRole(connectionSettings.DataRole);
			ConfiguredOperatingMode = ConvertFromOpMode(connectionSettings.OperatingMode);
		}

		/// <summary>
		/// Gets or sets the configured configuration channel
		/// </summary>
		public ConfigChannelOption ConfiguredConfigChannel
		{
			get
			{
				return configuredConfigChannel;
			}
			set
			{
				Set(() => ConfiguredConfigChannel, ref configuredConfigChannel, value);
			}
		}

		/// <summary>
		/// Gets or sets the configured power role
		/// </summary>
		public PowerRoleOption ConfiguredPowerRole
		{
			get
			{
				return configuredPowerRole;
			}
			set
			{
				Set(() => ConfiguredPowerRole, ref configuredPowerRole, value);
			}
		}

		public DataRoleOption ConfiguredDataRole
		{
			get
			{
				return configuredDataRole;
			}
			set
			{
				Set(() => ConfiguredDataRole, ref configuredDataRole, value);
			}
		}

		public OperatingModeOption ConfiguredOperatingMode
		{
			get
			{
				return configuredOperatingMode;
			}
			set
			{
				Set(() => ConfiguredOperatingMode, ref configuredOperatingMode, value);
			}
		}
		#endregion

		#region Driver Status
		/// <summary>
		/// Event handler for when the driver connection status changes in the main model
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event args</param>
		private void ViewModel_ControllerConnectionChanged(object sender, ControllerConnectionChangedEventArgs e)
		{
			IsConnected = e.Connected;
		}

		/// <summary>
		/// Gets or sets if the driver is connected to the N7018A
		/// </summary>
		public bool IsConnected
		{
			get
			{
				return mIsConnected;
			}
			set
			{
				Set(() => IsConnected, ref mIsConnected, value);
				// These lines run even when Set reports no change, so the status text and color
				// always follow the current value.
				ControllerConnectionStatus = IsConnected ? "Connected" : "Disconnected";
				ControllerConnectionStatusColor = IsConnected ? Brushes.LimeGreen : Brushes.Yellow;
			}
		}

		/// <summary>
		/// Gets or sets the status of the driver connection to the N7018A
		/// </summary>
		public string ControllerConnectionStatus
		{
			get
			{
				return controllerConnectionStatus;
			}
			set
			{
				Set(() => ControllerConnectionStatus, ref controllerConnectionStatus, value);
			}
		}

		/// <summary>
		/// Gets or sets the color for the controller connection status display
		/// </summary>
		public Brush ControllerConnectionStatusColor
		{
			get
			{
				return controllerConnectionStatusColor;
			}
			set
			{
				Set(() => ControllerConnectionStatusColor, ref controllerConnectionStatusColor, value);
			}
		}
		#endregion

		#region Log
		/// <summary>
		/// Event handler for a message the main model logs: one line of the log
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event args</param>
		private void ViewModel_MessageLogged(object sender, MessageEventArgs e)
		{
			LogText += e.Message + Environment.NewLine;
			// The log view scrolls to the bottom when LogAutoScroll turns true, so it turns off and
			// on again for each line.
			LogAutoScroll = false;
			LogAutoScroll = true;
		}

		/// <summary>
		/// Gets or sets the messages logged so far, one a line
		/// </summary>
		public string LogText
		{
			get
			{
				return logText;
			}
			set
			{
				Set(() => LogText, ref logText, value);
			}
		}

		/// <summary>
		/// Gets or sets whether the log view scrolls to its last line
		/// </summary>
		public bool LogAutoScroll
		{
			get
			{
				return logAutoScroll;
			}
			set
			{
				Set(() => LogAutoScroll, ref logAutoScroll, value);
			}
		}
		#endregion


		#region Connection Status

		/// <summary>
		/// Reads the Type-C Status and updates view-model properties accordingly
		/// </summary>
		private void ReadTypeCStatus()
		{
			if (mainModel.ControllerConnected())
			{
				// Read the Type-C status from the controller
				MainModel.TypeCStatusData status = mainModel.ReadTypeCStatus();

				// Update the connection status
				DataConnectionMade = status.DataStatus.DataConnection;

				// Update the connection type
				UpdateCurrentConnectionType(status.DataStatus);

				// Update the data role
				UpdateCurrentDataRole(status.Status, status.DataStatus);

				// Update the config channel
				UpdateCurrentConfigChannel(status.DataStatus);

				// Update the established PDO
				EstablishedPdo = status.ActiveContractPdo;

				// Update the Vbus Reading (ADC1)
				VbusReading = FormatAdcVoltageReading(mainModel.ReadConvertedAdcValue(AdcChannel.Adc1));

				// Update the External Voltage Reading (ADC2)
				ExtVoltageReading = FormatAdcVoltageReading(mainModel.ReadConvertedAdcValue(AdcChannel.Adc2));

				// Determine whether or not the connection was established with the requested
				// power roles - DRD Protection may prevent re-negotiation
				PowerContractConcise = MakeConcisePowerContractDescription();
				// The color depends on EstablishedPdo, so it must be computed after the PDO
				// assignment above it in this method.
				PowerContractStatusColor = DeterminePowerContractStatusColor();

				// Determine whether or not LFPS polling is currently enabled
				LfpsPollingEnabled = mainModel.ReadLfpsPollingEnabled();
			}
			else
			{
				ResetTypeCStatus();
			}
		}

		/// <summary>
		/// Resets the Type-C status indications on the GUI
		/// </summary>
		public void ResetTypeCStatus()
		{
			DataConnectionMade = false;
			CurrentConnectionType = "";
			CurrentDataRole = "";
			CurrentConfigChannel = "";
			// Even with no controller connection, the contract PDO is still asked of the model
			// rather than reset to a local default.
			EstablishedPdo = mainModel.ReadActiveContractPdo();
			VbusReading = "";
			ExtVoltageReading = "";
			PowerContractConcise = "No Power Contract";
			PowerContractStatusColor = Brushes.Yellow;
		}

		/// <summary>
		/// Gets or sets if a data connection has been made
		/// </summary>
		public bool DataConnectionMade
		{
			get
			{
				return dataConnectionMade;
			}
			set
			{
				Set(() => DataConnectionMade, ref dataConnectionMade, value);
				// The status text and color are refreshed on every assignment, not only on a
				// change.
				DataConnectionStatus = DataConnectionMade ? "Connected" : "Disconnected";
				DataConnectionStatusColor = DataConnectionMade ? Brushes.LimeGreen : Brushes.Yellow;
			}
		}

		/// <summary>
		/// Gets or sets the status of the data connection to the N7018A
		/// </summary>
		public string DataConnectionStatus
		{
			get
			{
				return dataConnectionStatus;
			}
			set
			{
				Set(() => DataConnectionStatus, ref dataConnectionStatus, value);
			}
		}

		/// <summary>
		/// Gets or sets the color for the data connection status display
		/// </summary>
		public Brush DataConnectionStatusColor
		{
			get
			{
				return dataConnectionStatusColor;
			}
			set
			{
				Set(() => DataConnectionStatusColor, ref dataConnectionStatusColor, value);
			}
		}

		/// <summary>
		/// Gets or sets the current established connection type
		/// </summary>
		public string CurrentConnectionType
		{
			get
			{
				return currentConnectionType;
			}
			set
			{
				Set(() => CurrentConnectionType, ref currentConnectionType, value);
			}
		}

		/// <summary>
		/// Updates the current established connection type
		/// </summary>
		/// <param name="dataStatus">Status object</param>
		private void UpdateCurrentConnectionType(DataStatus dataStatus)
		{
			// An empty string is shown when there is no data connection, or when none of the three
			// connection flags is set. Thunderbolt wins over DisplayPort, and DisplayPort wins
			// over USB.
			string connection = "";
			if (dataStatus.DataConnection)
			{
				if (dataStatus.ThunderboltConnection)
				{
					connection = "Thunderbolt";
				}
				else if (dataStatus.DisplayPortConnection)
				{
					connection = "DisplayPort";
				}
				else if (dataStatus.Usb3Connection)
				{
					if (dataStatus.Usb3ConnectionSpeed == DataStatus.Usb3Speed.Gen1_5Gbps)
					{
						connection = "USB 3.1 Gen1";
					}
					else
					{
						// Any USB 3 speed other than Gen1 is labelled Gen2.
						connection = "USB 3.1 Gen2";
					}
				}
			}
			CurrentConnectionType = connection;
		}

		/// <summary>
		/// Gets or sets the current data role
		/// </summary>
		public string CurrentDataRole
		{
			get
			{
				return currentDataRole;
			}
			set
			{
				Set(() => CurrentDataRole, ref currentDataRole, value);
			}
		}

		/// <summary>
		/// Updates the current data role
		/// </summary>
		/// <param name="status">Status object</param>
		/// <param name="dataStatus">Data status object</param>
		private void UpdateCurrentDataRole(Status status, DataStatus dataStatus)
		{
			string role = "";
			if (dataStatus.DataConnection)
			{
				// The data role is shown only while a data connection exists; otherwise the text
				// is cleared.
				role = status.DataRoleStatus.ToString();
			}
			CurrentDataRole = role;
		}

		/// <summary>
		/// Gets or sets the current config channel
		/// </summary>
		public string CurrentConfigChannel
		{
			get
			{
				return currentConfigChannel;
			}
			set
			{
				Set(() => CurrentConfigChannel, ref currentConfigChannel, value);
			}
		}

		/// <summary>
		/// Updates the current config channel
		/// </summary>
		/// <param name="dataStatus">Data status object</param>
		private void UpdateCurrentConfigChannel(DataStatus dataStatus)
		{
			string channel = "";
			if (dataStatus.DataConnection)
			{
				// The channel shown is the configured setting from the model, not a value taken
				// from the status read.
				channel = mainModel.GetConnectionSettings().ConfigChannel.ToString();
			}
			CurrentConfigChannel = channel;
		}

		/// <summary>
		/// Gets the current power contract, but in a less verbose format 
		/// </summary>
		public string PowerContractConcise
		{
			get
			{
				return powerContractConcise;
			}
			set
			{
				Set(() => PowerContractConcise, ref powerContractConcise, value);
			}
		}

		/// <summary>
		/// Gets or sets the power contract status color
		/// </summary>
		public Brush PowerContractStatusColor
		{
			get
			{
				return powerContractStatusColor;
			}
			set
			{
				Set(() => PowerContractStatusColor, ref powerContractStatusColor, value);
			}
		}

		/// <summary>
		/// Makes a power contract description suitable for display on the
		/// GUI when both power roles are of interest.
		/// </summary>
		/// <returns>Desired description</returns>
		private string MakeConcisePowerContractDescription()
		{
			// Voltage is shown with one or two decimals and current with one to three, so 5V/3A
			// reads as "5.0V/3.0A" and 1.125A keeps all three digits. The role shown is the one
			// selected on the UI, not the configured role read back.
			var descr = $"{SelectedPowerRole.ToString()} - {EstablishedPdo.MinVoltage:0.0#}V/{EstablishedPdo.Current:0.0##}A";
			return descr;
		}

		/// <summary>
		/// Determines the power contract status color to use on the GUI
		/// </summary>
		/// <returns>Color depending on whether the established contract matches the
		/// desired PDO voltage (green) or not (yellow)</returns>
		private Brush DeterminePowerContractStatusColor()
		{
			Brush result;
			// Only the voltage is compared with DesiredPdo; a current difference still shows
			// green. DesiredPdo changes only when a connection is set up (back to 5V fixed) or a
			// contract is requested.
			if (!EstablishedPdo.MatchesVoltage(DesiredPdo))
			{
				result = Brushes.Yellow;
			}
			else
			{
				result = Brushes.LimeGreen;
			}
			return result;
		}

		/// <summary>
		/// Gets or sets the Vbus Reading (in Volts, as a string for display)
		/// </summary>
		public string VbusReading
		{
			get
			{
				return vbusReading;
			}
			set
			{
				Set(() => VbusReading, ref vbusReading, value);
			}
		}

		/// <summary>
		/// Gets or sets the External Voltage Reading (in Volts, as a string for display)
		/// </summary>
		public string ExtVoltageReading
		{
			get
			{
				return extVoltageReading;
			}
			set
			{
				Set(() => ExtVoltageReading, ref extVoltageReading, value);
			}
		}

		/// <summary>
		/// Formats the input ADC voltage in a suitable format for display
		/// (e.g., 4.7V as opposed to 4.70001423)
		/// </summary>
		/// <returns>Formatted string</returns>
		private string FormatAdcVoltageReading(double reading)
		{
			return $"{reading:0.0#}V";
		}


		/// <summary>
		/// Sends a burst of LFPS ping messages.
		/// </summary>
		private void SendLfpsPing()
		{
			// Polling is marked off after a ping. The flag is only changed locally, with no
			// DisableLfpsPolling call.
			mainModel.SendLfpsPing(GetLfpsOutputSelection(), LfpsPingNumBursts);

			// Need to disable polling to prevent confusion on LFPS stuff
			LfpsPollingEnabled = false;
		}

		/// <summary>
		/// Sends the LFPS warm reset request
		/// </summary>
		private void SendLfpsWarmReset()
		{
			mainModel.SendLfpsWarmReset(GetLfpsOutputSelection());

			// Need to disable polling to prevent confusion on LFPS stuff
			LfpsPollingEnabled = false;
		}

		/// <summary>
		/// Toggles LFPS timing polling state.
		/// </summary>
		private void ToggleLfpsPolling()
		{
			if (LfpsPollingEnabled)
			{
				// Disable LFPS timing polling
				mainModel.DisableLfpsPolling();
				// The flag follows the call to the model; an exception from the model leaves it
				// unchanged.
				LfpsPollingEnabled = false;
			}
			else
			{
				// Enable the LFPS timing polling
				mainModel.EnableLfpsPolling(GetLfpsOutputSelection(), ScdCount, LbpmCapByteCount,
					                        ConvertToUsbSpeedCapability(LfpsSpeedCapability));

				// Reset the flag
				LfpsPollingEnabled = true;
			}
		}

		/// <summary>
		/// Gets the corresponding output selection enumeration for the specified LFPS
		/// polling channels
		/// </summary>
		/// <returns>Output selection</returns>
		private LfpsOutputSelection GetLfpsOutputSelection()
		{
			// With both outputs unchecked the result is None, and it is passed on to the model as
			// is.
			if (LfpsTx1Enabled && LfpsTx2Enabled)
			{
				return LfpsOutputSelection.Both_Tx1_Tx2;
			}
			else if (LfpsTx1Enabled)
			{
				return LfpsOutputSelection.Tx1;
			}
			else if (LfpsTx2Enabled)
			{
				return LfpsOutputSelection.Tx2;
			}
			else
			{
				return LfpsOutputSelection.None;
			}
		}

		/// <summary>
		/// Whether or not LFPS TX 1 should be used
		/// </summary>
		public bool LfpsTx1Enabled
		{
			get
			{
				return lfpsTx1Enabled;
			}
			set
			{
				Set(() => LfpsTx1Enabled, ref lfpsTx1Enabled, value);
			}
		}

		/// <summary>
		/// Whether or not LFPS TX 2 should be used
		/// </summary>
		public bool LfpsTx2Enabled
		{
			get
			{
				return lfpsTx2Enabled;
			}
			set
			{
				Set(() => LfpsTx2Enabled, ref lfpsTx2Enabled, value);
			}
		}

		/// <summary>
		/// The number of bursts to use when sending an LFPS ping
		/// </summary>
		public int LfpsPingNumBursts
		{
			get
			{
				return lfpsPingNumBursts;
			}
			set
			{
				// Values outside 1 to 32 are ignored and the previous count is kept.
				if (1 <= value && value <= 32)
				{
					Set(() => LfpsPingNumBursts, ref lfpsPingNumBursts, value);
				}
			}
		}

		/// <summary>
		/// The number of SCD to use when polling for LFPS timings and current capability
		/// </summary>
		public int ScdCount
		 {
			get
			{
				return scdCount;
			}
			set
			{
				// The same 1 to 32 window applies to the SCD count; out-of-range input is ignored.
				if (1 <= value && value <= 32)
				{
					Set(() => ScdCount, ref scdCount, value);
				}
			}
		}

		/// <summary>
		/// The number of LBPM capability bytes to use when polling for LFPS timings and current capability
		/// </summary>
		public int LbpmCapByteCount
		{
			get
			{
				return lbpmCapByteCount;
			}
			set
			{
				// The LBPM capability byte count is limited to 1 to 16; other values leave the
				// property unchanged.
				if (1 <= value && value <= 16)
				{
					Set(() => LbpmCapByteCount, ref lbpmCapByteCount, value);
				}
			}
		}

		/// <summary>
		/// The maximum speed to use when polling for LFPS capabilities
		/// </summary>
		public LfpsSpeedCapabilityOption LfpsSpeedCapability
		{
			get
			{
				return lfpsSpeedCapability;
			}
			set
			{
				Set(() => LfpsSpeedCapability, ref lfpsSpeedCapability, value);
			}
		}

		/// <summary>
		/// Gets or sets whether or not LFPS timing polling is currently enabled
		/// </summary>
		public bool LfpsPollingEnabled
		{
			get
			{
				return lfpsPollingEnabled;
			}
			set
			{
				Set(() => LfpsPollingEnabled, ref lfpsPollingEnabled, value);

				// Update the string used on the GUI
				LfpsPollingToggleButtonString = LfpsPollingEnabled ? "Disable" : "Enable";
			}
		}

		/// <summary>
		/// The text displayed as a result of a toggle of LFPS polling
		/// </summary>
		public string LfpsPollingToggleButtonString
		{
			get
			{
				return lfpsPollingToggleButtonString;
			}
			set
			{
				Set(() => LfpsPollingToggleButtonString, ref lfpsPollingToggleButtonString, value);
			}
		}

		/// <summary>
		/// Converts the enumeration type used by the UI into the equivalent enumeration type
		/// used by the underlying driver.
		/// </summary>
		/// <param name="speedCapOption">UI speed capability enumeration option</param>
		/// <returns>Underlying enumeration file value/returns>
		/// <exception cref="System.ArguementException">If an unexpected option is encountered</exception>
		private UsbSpeedCapability ConvertToUsbSpeedCapability(LfpsSpeedCapabilityOption speedCapOption)
		{
			// Only the two listed options map; any other value throws ArgumentException.
			if (speedCapOption == LfpsSpeedCapabilityOption.SS_5Gbps)
			{
				return UsbSpeedCapability.SS_5Gbps;
			}
			else if (speedCapOption == LfpsSpeedCapabilityOption.SSP_10Gbps)
			{
				return UsbSpeedCapability.SSP_10Gbps;
			}
			else
			{
				throw new ArgumentException("Unsupported enum conversion");
			}
		}

		/// <summary>
		/// Converts the enumeration type from the underlying driver into the equivalent UI option
		/// type.
		/// </summary>
		/// <param name="speedCap">Driver speed capability option value</param>
		/// <returns>UI equivalent value</returns>
		/// <exception cref="System.ArguementException">If an unexpected option is encountered</exception>
		private LfpsSpeedCapabilityOption ConvertFromUsbSpeedCapability(UsbSpeedCapability speedCap)
		{
			if (speedCap == UsbSpeedCapability.SS_5Gbps)
			{
				return LfpsSpeedCapabilityOption.SS_5Gbps;
			}
			else if (speedCap == UsbSpeedCapability.SSP_10Gbps)
			{
				return LfpsSpeedCapabilityOption.SSP_10Gbps;
			}
			else
			{
				throw new ArgumentException("Unsupported enum conversion");
			}
		}
		#endregion


		#region I2C Source Device
		/// <summary>
		/// Gets or sets the available I2C source devices (human readable)
		/// </summary>
		public ObservableCollection<string> AvailableI2cDeviceList
		{
			get
			{
				return mAvailableI2cDeviceList;
			}
			private set
			{
				Set(() => AvailableI2cDeviceList, ref mAvailableI2cDeviceList, value);
			}
		}

		/// <summary>
		/// Gets or sets the selected I2C source device (human readable)
		/// </summary>
		public string SelectedI2cDevice
		{
			get
			{
				return mSelectedI2cDevice;
			}
			set
			{
				bool success = Set(() => SelectedI2cDevice, ref mSelectedI2cDevice, value);
				if (success)
				{
					// "Other" has no entry in the name map, so choosing it leaves the typed
					// address unchanged instead of overwriting it.
					if (i2cDeviceNameToAddress.ContainsKey(SelectedI2cDevice))
					{
						I2cDeviceAddress = i2cDeviceNameToAddress[SelectedI2cDevice];
					}
				}
			}
		}

		/// <summary>
		/// Updates the selected I2C device from the address text box data
		/// </summary>
		/// <param name="newAddress">New address</param>
		private void UpdateSelectedI2cDeviceFromAddr(string newAddress)
		{
			if (i2cAddressToDeviceName.ContainsKey(newAddress))
			{
				// The assignment re-enters SelectedI2cDevice, which writes the mapped address
				// back. That address equals the current one, so Set reports no change and the
				// round trip stops there.
				SelectedI2cDevice = i2cAddressToDeviceName[newAddress];
			}
			else
			{
				// Any address not in the map, including an empty one, shows as "Other".
				SelectedI2cDevice = I2C_DISP_NAME_OTHER;
			}
		}

		#endregion

		#region ADC Characteristics
		/// <summary>
		/// Gets the ADC Channel selection list
		/// </summary>
		public ObservableCollection<string> AdcChannelList
		{
			get
			{
				return mAdcChannelList;
			}
		}

		/// <summary>
		/// Gets or sets the selected adc channel
		/// </summary>
		public string SelectedAdcChannel
		{
			get
			{
				return mSelectedAdcChannel;
			}
			set
			{
				Set(() => SelectedAdcChannel, ref mSelectedAdcChannel, value);
			}
		}

		/// <summary>
		/// Gets or sets the custom ADC channel
		/// </summary>
		public byte CustomAdcChannel
		{
			get
			{
				return mCustomAdcChannel;
			}
			set
			{
				Set(() => CustomAdcChannel, ref mCustomAdcChannel, value);
			}
		}

		/// <summary>
		/// Gets a raw ADC custom channel value
		/// </summary>
		public uint CustomAdcReadingRaw
		{
			get
			{
				return mCustomAdcReadingRaw;
			}
			set
			{
				Set(() => CustomAdcReadingRaw, ref mCustomAdcReadingRaw, value);
			}
		}

		/// <summary>
		/// Gets a raw ADC selection channel value
		/// </summary>
		public uint AdcReadingRaw
		{
			get
			{
				return mAdcReadingRaw;
			}
			set
			{
				Set(() => AdcReadingRaw, ref mAdcReadingRaw, value);
			}
		}

		/// <summary>
		/// Gets a ADC selection channel value, in units of mV
		/// </summary>
		public double AdcReadingConverted
		{
			get
			{
				return mAdcReadingConverted;
			}
			set
			{
				Set(() => AdcReadingConverted, ref mAdcReadingConverted, value);
			}
		}
		#endregion


		#region I2C Debug Characteristics
		/// <summary>
		/// Gets or sets the I2C write buffer
		/// </summary>
		public string I2cWriteBuffer
		{
			get
			{
				return mI2cWriteBuffer;
			}
			set
			{
				// Input that is neither empty nor hex is dropped without notice, so the bound text
				// keeps its previous value. The pattern also accepts an optional 0x or 0X prefix.
				if (value.Length == 0 || IsHexNumber(value))
				{
					Set(() => I2cWriteBuffer, ref mI2cWriteBuffer, value);

					// Update number of bytes automatically to match block size
					I2cNumBytes = (uint)Math.Ceiling(I2cWriteBuffer.Length / 2.0);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether or not the I2C write buffer is valid
		/// </summary>
		public bool IsI2cWriteValid
		{
			get
			{
				return mIsI2cWriteValid;
			}
			set
			{
				Set(() => IsI2cWriteValid, ref mIsI2cWriteValid, value);
			}
		}

		/// <summary>
		/// Gets the I2C address byte as provided by an external source
		/// </summary>
		internal byte I2cDeviceAddressByte
		{
			get
			{
				// Parsed as base 16, so "38" becomes the byte 0x38. A value above FF does not fit
				// in a byte and the conversion throws.
				return Convert.ToByte(I2cDeviceAddress, 16);
			}
		}

		/// <summary>
		/// Gets or sets the I2C device address to use when performing an I2C transaction
		/// </summary>
		public string I2cDeviceAddress
		{
			get
			{
				return mI2cDeviceAddress;
			}
			set
			{
				// The same hex filter as the write buffer applies. An empty string is stored, but
				// I2cDeviceAddressByte would then have nothing to parse.
				if (value.Length == 0 || IsHexNumber(value))
				{
					var ret = Set(() => I2cDeviceAddress, ref mI2cDeviceAddress, value);
					// Syncing the device selection only on a real change keeps this setter and
					// SelectedI2cDevice from calling each other without end.
					if (ret)
					{
						// Update the GUI for the currently selected device
						UpdateSelectedI2cDeviceFromAddr(I2cDeviceAddress);
					}
				}
			}
		}

		/// <summary>
		/// Gets the I2C address as provided by an external API
		/// </summary>
		internal uint I2cAddressUint
		{
			get
			{
				// I2cAddress is parsed as base 16 at each access; its default of "0" gives 0.
				return Convert.ToUInt32(I2cAddress, 16);
			}
		}

		/// <summary>
		/// Gets or sets the I2C timeout value to use in msec.
		/// </summary>
		public uint I2cTimeout
		{
			get
			{
				return mI2cTimeout;
			}
			set
			{
				Set(() => I2cTimeout, ref mI2cTimeout, value);
			}
		}

		/// <summary>
		/// Gets or sets the I2C address
		/// </summary>
		public string I2cAddress
		{
			get
			{
				return mI2cAddress;
			}
			set
			{
				if (value.Length == 0 || IsHexNumber(value))
				{
					Set(() => I2cAddress, ref mI2cAddress, value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the I2C num bytes
		/// </summary>
		public uint I2cNumBytes
		{
			get
			{
				return mI2cNumBytes;
			}
			set
			{
				Set(() => I2cNumBytes, ref mI2cNumBytes, value);
				if (I2cWriteBuffer is object)
				{
					// The write is valid only when the buffer holds at least two hex characters
					// per requested byte. For example 4 bytes need 8 or more characters, and
					// "A1B2C" (5) with 3 bytes fails because 5 < 6. A null buffer skips this, so
					// IsI2cWriteValid keeps its last value.
					IsI2cWriteValid = (I2cWriteBuffer.Length >= (2 * I2cNumBytes));
				}
			}
		}

		/// <summary>
		/// Gets or sets the most recent I2C read data
		/// </summary>
		public string I2cReadBuffer
		{
			get
			{
				return mI2cReadBuffer;
			}
			set
			{
				Set(() => I2cReadBuffer, ref mI2cReadBuffer, value);
			}
		}

		private void ReadI2CData()
		{
			WaitCursorExecuteAction(() =>
			{ 
				I2cReadBuffer = mainModel.ReadI2CData(I2cDeviceAddressByte, I2cAddressUint, I2cNumBytes, I2cTimeout);
			});
		}

		private void WriteI2CData()
		{
			WaitCursorExecuteAction(() =>
			{
				mainModel.WriteI2CData(I2cWriteBuffer, I2cDeviceAddressByte, I2cAddressUint, I2cTimeout);
			});
		}

		private void ProgFpgaFromFile()
		{
			var openFileDialog = new Microsoft.Win32.OpenFileDialog();
			bool? result = openFileDialog.ShowDialog();
			// A nullable result means a cancelled dialog yields false or null, and neither
			// programs anything.
			if (result == true)
			{
				// Perform the flash programming with the selected file
				WaitCursorExecuteAction(() =>
				{
					mainModel.ProgramSpiFpgaFromFile(openFileDialog.FileName);
				});
			}
		}

		private void ProgTiChipFromFile()
		{
			var openFileDialog = new Microsoft.Win32.OpenFileDialog();
			bool? result = openFileDialog.ShowDialog();
			if (result == true)
			{
				// Perform the flash programming with the selected file
				WaitCursorExecuteAction(() =>
				{
					mainModel.ProgramSpiFlashFromFile(openFileDialog.FileName);
				});
			}
		}
		#endregion


		#region ADC Routines
		/// <summary>
		/// Read the ADC value in its custom raw format
		/// </summary>
		private void ReadCustomAdcChannel()
		{
			CustomAdcReadingRaw = mainModel.ReadRawAdcValue(CustomAdcChannel);
		}

		/// <summary>
		/// Read the ADC value of the selected channel in its raw format
		/// </summary>
		private void ReadAdcChannel()
		{
			// The selected name is resolved to a channel by the model; a null selection goes
			// straight to GetAdcChannelFromName.
			AdcChannel channel = MainModel.GetAdcChannelFromName(SelectedAdcChannel);
			AdcReadingRaw = mainModel.ReadRawAdcValue(channel);
		}

		/// <summary>
		/// Read the ADC value of the selected channel as a converted value
		/// </summary>
		private void ReadAndConvertAdcChannel()
		{
			AdcChannel channel = MainModel.GetAdcChannelFromName(SelectedAdcChannel);
			AdcReadingConverted = mainModel.ReadConvertedAdcValue(channel);
		}
		#endregion


		/// <summary>
		/// Given an action, executes it while setting the mouse cursor to be
		/// a wait cursor (e.g., in case the action is lengthy)
		/// </summary>
		/// <param name="action">Action to perform</param>
		private void WaitCursorExecuteAction(Action action)
		{
			// Flag the cursor as busy
			Mouse.OverrideCursor = Cursors.Wait;

			// The finally block restores the cursor even if the action throws; the exception still
			// reaches the caller.
			try
			{
				// Perform the requested action
				action.Invoke();
			}
			finally
			{
				// Restore the cursor
				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Determines if the input string is a valid hex number
		/// </summary>
		/// <param name="number">String representation of a number</param>
		/// <returns>Whether or not the input is a valid hex number</returns>
		private bool IsHexNumber(string number)
		{
			// The pattern requires at least one hex digit, so an empty string fails here. Setters
			// that accept empty input check for it separately.
			return hexNumberRegex.IsMatch(number);
		}

		#region GUI Members
		/// <summary>
		/// The format for a valid hex number
		/// </summary>
		private static Regex hexNumberRegex = new Regex(@"^(0[xX])?[A-Fa-f0-9]+$");

		private bool forceSbuLineReversal;

		private bool driverConnected;

		private bool typeCConnected;

		private PowerRoleOption dutPowerRole;

		private ConfigChannelOption selectedConfigChannel;
		private PowerRoleOption selectedPowerRole = PowerRoleOption.Consumer;
		private DataRoleOption selectedDataRole;
		private OperatingModeOption selectedOperatingMode;

		private ConfigChannelOption configuredConfigChannel;
		private PowerRoleOption configuredPowerRole = PowerRoleOption.Consumer;
		private DataRoleOption configuredDataRole;
		private OperatingModeOption configuredOperatingMode;

		/// <summary>
		/// The default address is the first device's, matching the default selected device name.
		/// </summary>
		private string mI2cDeviceAddress = I2C_ADDR_TI_PART;
		private uint mI2cTimeout = 1000;
		private string mI2cAddress = "0";
		private uint mI2cNumBytes = 4;

		/// <summary>
		/// Maps a GUI selection name for I2C devices into a driver address
		/// </summary>
		private Dictionary<string, string> i2cDeviceNameToAddress = new Dictionary<string, string>()
	  {
		{ I2C_DISP_NAME_TI_PART, I2C_ADDR_TI_PART },
		{ I2C_DISP_NAME_FPGA, I2C_ADDR_FPGA }
	  };

		/// <summary>
		/// Maps a driver address I2C device name to GUI nice name
		/// </summary>
		private Dictionary<string, string> i2cAddressToDeviceName = new Dictionary<string, string>()
	  {
		{ I2C_ADDR_TI_PART, I2C_DISP_NAME_TI_PART },
		{ I2C_ADDR_FPGA, I2C_DISP_NAME_FPGA }
	  };

		/// <summary>
		/// The human-readable I2C device list as displayed in the GUI
		/// </summary>
		private ObservableCollection<string> mAvailableI2cDeviceList = new ObservableCollection<string>()
	  {
		I2C_DISP_NAME_TI_PART,
		I2C_DISP_NAME_FPGA,
		I2C_DISP_NAME_OTHER
	  };

		/// <summary>
		/// The currently selected I2C device (human readable)
		/// </summary>
		private string mSelectedI2cDevice = I2C_DISP_NAME_TI_PART;

		/// <summary>
		/// The selected and established PDOs start as the same 5V fixed values. Their display
		/// strings stay empty until a different PDO is assigned.
		/// </summary>
		private N7018ATypeCPdo mSelectedPdo = new N7018ATypeCPdo(5M, 5M, 3M, SupplyType.Fixed);
		private N7018ATypeCPdo mEstablishedPdo = new N7018ATypeCPdo(5M, 5M, 3M, SupplyType.Fixed);
		private decimal mRequestCurrent = 0.0M;
		private string selectedMinV = "";
		private string selectedMaxV = "";
		private string selectedCurrent = "";
		private string selectedSupplyType = "";
		private string establishedMinV = "";
		private string establishedMaxV = "";
		private string establishedCurrent = "";
		private string establishedSupplyType = "";
		private string establishedRequestCurrent = "";
		private ObservableCollection<N7018ATypeCPdo> mAvailablePdos = new ObservableCollection<N7018ATypeCPdo>();

		/// <summary>
		/// Whether or not the driver currently has a connection to the N7018A (not
		/// necessarily to the DUT)
		/// </summary>
		private bool mIsConnected = false;

		private string controllerConnectionStatus = "Disconnected";
		private Brush controllerConnectionStatusColor = Brushes.Yellow;

		private string logText = "";
		private bool logAutoScroll;

		private bool dataConnectionMade;
		private string dataConnectionStatus = "Disconnected";
		private Brush dataConnectionStatusColor = Brushes.Yellow;

		private string currentConnectionType = "";

		private string currentDataRole = "";

		private string currentConfigChannel = "";

		private string powerContractConcise = "No Power Contract";
		private Brush powerContractStatusColor = Brushes.Yellow;

		private string vbusReading = "";
		private string extVoltageReading = "";

        private bool lfpsTx1Enabled = true;
        private bool lfpsTx2Enabled = true;
        private int lfpsPingNumBursts = 1;
        private int scdCount = 16;
        private int lbpmCapByteCount = 4;
        private LfpsSpeedCapabilityOption lfpsSpeedCapability = LfpsSpeedCapabilityOption.SSP_10Gbps;
        private bool lfpsPollingEnabled = false;
        private string lfpsPollingToggleButtonString = "Enable";

		/// <summary>
		/// Gets the mock '38' vendor ID string to display to the customer
		/// </summary>
		private const string I2C_DISP_NAME_TI_PART = "TI part: 0x38";

		/// <summary>
		/// Gets the '38' vendor ID driver compliant string
		/// </summary>
		private const string I2C_ADDR_TI_PART = "38";

		/// <summary>
		/// Gets the mock '76' vendor ID string to display to the customer
		/// </summary>
		private const string I2C_DISP_NAME_FPGA = "FPGA: 0x76";

		/// <summary>
		/// Gets the '76' vendor ID driver compliant string
		/// </summary>
		private const string I2C_ADDR_FPGA = "76";

		/// <summary>
		/// Gets the mock 'Other' vendor ID string to display to the customer
		/// </summary>
		private const string I2C_DISP_NAME_OTHER = "Other";

		/// <summary>
		/// Main model for business logic
		/// </summary>
		private MainModel mainModel;

		/// <summary>
		/// Custom ADC channel
		/// </summary>
		private byte mCustomAdcChannel;

		/// <summary>
		/// Custom ADC channel raw value
		/// </summary>
		private uint mCustomAdcReadingRaw;

		/// <summary>
		/// ADC channel raw value
		/// </summary>
		private uint mAdcReadingRaw;

		/// <summary>
		/// Adc channel converted value, in units of mV
		/// </summary>
		private double mAdcReadingConverted;

		/// <summary>
		/// Selectable ADC channels
		/// </summary>
		private ObservableCollection<string> mAdcChannelList;

		/// <summary>
		/// Selected adc channel
		/// </summary>
		private string mSelectedAdcChannel;

		/// <summary>
		/// I2C write buffer
		/// </summary>
		private string mI2cWriteBuffer;

		/// <summary>
		/// Whether or not the write buffer currently contains valid data
		/// </summary>
		private bool mIsI2cWriteValid = false;

		/// <summary>
		/// Most recent I2C read buffer
		/// </summary>
		private string mI2cReadBuffer;
		#endregion
	}
}
