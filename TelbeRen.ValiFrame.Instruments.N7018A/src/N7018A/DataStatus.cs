/*
 * Snapshot of the controller's data-status flags, USB 3 speed and data role, returned by
 * ReadDataStatusRegister. It is serializable, so it can be returned across the remoting boundary
 * by value.
 */
using System;

namespace TelbeRen.ValiFrame.Instruments.N7018A
{
    [Serializable]
    public class DataStatus
    {
        public bool ActiveCable { get; set; }

        public bool CapabilityMismatch { get; set; }
        
        public bool DataConnection { get; set; }
        
        public bool DisplayPortConnection { get; set; }
        
        public bool Overcurrent { get; set; }
        
        public bool ThunderboltConnection { get; set; }
        
        public bool Usb2Connection { get; set; }
        
        public bool Usb3Connection { get; set; }
        
        public Usb3Speed Usb3ConnectionSpeed { get; set; }
        
        public UsbDataRole UsbDataRoleStatus { get; set; }
    }
}
