/*
 * Turns an instrument's name, model and serial number into one parameter string joined by ", ",
 * and parses such strings back. InstrumentToParameter writes three fields, the last one carrying
 * the "SN: " prefix. MeasurementInstrumentToParameter adds a firmware field and a fixed marker,
 * making five fields. TryParseCalibratedInstrument accepts only the three-field form, so it
 * rejects measurement strings.
 */
using System;
using System.Linq;

namespace TelbeRen.ValiFrame.Instruments
{
    internal class CalDataInstrument
    {
        /// <summary>
        /// TryParseCalibratedInstrument checks for this prefix on the third field and strips it.
        /// </summary>
        private const string InstrumentParameterSerialNumberPrefix = "SN: ";
        private const string InstrumentParameterFirmwareRevisionPrefix = "FW rev.: ";
        private const string InstrumentParameterMeasurementInstrumentIndication = "Used for Calibration";
        private const string InstrumentParameterDelimiter = ", ";

        public string Name { get; private set; }
        public string Model { get; private set; }
        public string SerialNumber { get; private set; }

        private CalDataInstrument(string name, string model, string serialNumber)
        {
            Name = name;
            Model = model;
            SerialNumber = serialNumber;
        }

        /// <summary>
        /// Failed parses return this object, not null, so the out value always exists; its three
        /// fields are null.
        /// </summary>
        private static CalDataInstrument EmptyInstrument()
        {
            return new CalDataInstrument(null, null, null);
        }

        private static string GetInstrumentParameterSerialNumber(IVFInstrument instrument)
        {
            return InstrumentParameterSerialNumberPrefix + instrument.SerialNumber;
        }

        private static string GetInstrumentParameterFirmwareRevision(IVFInstrument instrument)
        {
            return InstrumentParameterFirmwareRevisionPrefix + instrument.InstrumentRevision;
        }

        public static string InstrumentToParameter(IVFInstrument instrument)
        {
            string name = instrument.Name;
            string model = instrument.Model;
            string serialNumber = GetInstrumentParameterSerialNumber(instrument);

            // For example, name "PPG", model "M1" and serial "123" give "PPG, M1, SN: 123".
            return string.Join(InstrumentParameterDelimiter, new[] { name, model, serialNumber });
        }

        public static string MeasurementInstrumentToParameter(IVFInstrument instrument)
        {
            string name = instrument.Name;
            string model = instrument.Model;
            string serialNumber = GetInstrumentParameterSerialNumber(instrument);
            string firmwareRevision = GetInstrumentParameterFirmwareRevision(instrument);
            string usedForCal = InstrumentParameterMeasurementInstrumentIndication;

            // Five fields, so TryParseCalibratedInstrument returns false for these strings.
            return string.Join(InstrumentParameterDelimiter, new[] { name, model, serialNumber, firmwareRevision, usedForCal });
        }

        internal static bool TryParseCalibratedInstrument(string parameter, out CalDataInstrument parsedCalDataInstrument)
        {
            // The split is on the exact ", " text. A name or model that contains ", " gives more
            // than three parts and fails the count check.
            string[] split = parameter.Split(new[] { InstrumentParameterDelimiter }, StringSplitOptions.None); ;
            if (split.Length != 3)
            {
                parsedCalDataInstrument = EmptyInstrument();
                return false;
            }

            string name = split[0];
            string model = split[1];
            string serial = split[2];

            if (serial.StartsWith(InstrumentParameterSerialNumberPrefix))
            {
                // Replace removes every "SN: " in the field, not only the leading one; "SN: 123"
                // becomes "123".
                serial = serial.Replace(InstrumentParameterSerialNumberPrefix, "");
            }
            else
            {
                parsedCalDataInstrument = EmptyInstrument();
                return false;
            }

            parsedCalDataInstrument = new CalDataInstrument(name, model, serial);
            return true;
        }
    }
}
