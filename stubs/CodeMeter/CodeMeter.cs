// Stand-in for the CodeMeter runtime's .NET API (outside code that talks to a licence service).
// It behaves as a CodeMeter runtime with no licence container attached: only the access that lists
// the containers gets a handle, CmGetBoxes then finds none, every access that opens a product item
// (product code 0 included) fails and the last error says that there is no licence. It never grants
// a licence, and nothing configures it to.
using System;

namespace CodeMeter
{
    public enum CmAccessOption : uint
    {
        AllowAutomaticUpdate = 0x00000001
    }

    public enum CmError : uint
    {
        NoError = 0,
        ModuleNotFound = 200,
        RuntimeNoLicense = 282
    }

    [Flags]
    public enum CmGetInfoOption : uint
    {
        RetrieveCmBoxInfo = 0x0001,
        RetrieveCmBoxEntry2 = 0x0002,
        DoNotIterateOnCmBoxEntries = 0x1000
    }

    [Flags]
    public enum CmGetBoxContentsOption : uint
    {
        RetrieveProductItems = 0x0001,
        DoNotIterateOnBoxEntries = 0x1000
    }

    [Flags]
    public enum CmBoxEntryOption : uint
    {
        ProductItem = 0x0001,
        ActivationTime = 0x0002,
        ExpirationTime = 0x0004,
        MaintenancePeriod = 0x0008,
        MinimumRuntimeVersion = 0x0010
    }

    public static class CmAccess
    {
        [Flags]
        public enum Option : uint
        {
            Local = 0x0001,
            AccessFirmItemOnly = 0x0002,
            UseEffectiveDateAndTimeAndDoNotIterateOnBoxEntries = 0x0004,
            OpenProductItemAndSetRtcTimeIfPossibleAndIgnoreDateAndTimeInfo = 0x0008,
            DoNotIncludeCmNetCodeMeterSystemDriver = 0x0010,
            IncludeProductItemsAndAppDatasetInCmBoxInfo = 0x0020
        }
    }

    public class CmTime
    {
        public ushort Year;
        public ushort Month;
        public ushort Day;
        public ushort Hours;
        public ushort Minutes;
        public ushort Seconds;
    }

    public class CmVersion
    {
        public int Major;
        public int Minor;
        public int Build;
    }

    public class CmAccess2
    {
        public CmAccess.Option Ctrl;
        public uint FirmCode;
        public uint ProductCode;
        public uint ProductItemReference;
        public ushort BoxMask;
        public uint SerialNumber;
        public uint UsedRuntimeVersion;
        public CmTime ReleaseDate = new CmTime();
    }

    public class CmBoxInfo
    {
        public ushort BoxMask;
        public uint SerialNumber;
    }

    public class CmBoxEntry2
    {
        public uint ProductCode;
        public uint ProductItemRef;
        public uint SetEffectivePios;
        public CmTime ActivationTime = new CmTime();
        public CmTime ExpirationTime = new CmTime();
        public CmTime MaintenancePeriodStart = new CmTime();
        public CmTime MaintenancePeriodEnd = new CmTime();
        public CmVersion MinimumRuntimeVersion = new CmVersion();
    }

    /// <summary>
    /// Handle of an open access to the runtime or to a container entry.
    /// </summary>
    public class HCMSysEntry
    {
    }

    public class Api
    {
        private CmError m_LastError = CmError.NoError;

        public static int CmSetVersion(int major, int minor, int build)
        {
            return (major << 24) | (minor << 16) | build;
        }

        /// <summary>
        /// Only the access that lists the containers (no product code, no container, asking for the
        /// box info with its product items) gets a handle; every other access, to a container or a
        /// product item of any code, fails, since no container is attached.
        /// </summary>
        public HCMSysEntry CmAccess2(CmAccessOption option, CmAccess2 access)
        {
            if (access.ProductCode == 0 && access.SerialNumber == 0
                && (access.Ctrl & CmAccess.Option.IncludeProductItemsAndAppDatasetInCmBoxInfo) != 0
                && (access.Ctrl & CmAccess.Option.AccessFirmItemOnly) == 0)
            {
                m_LastError = CmError.NoError;
                return new HCMSysEntry();
            }
            m_LastError = access.ProductCode == 0 ? CmError.RuntimeNoLicense : CmError.ModuleNotFound;
            return null;
        }

        public CmBoxInfo[] CmGetBoxes(HCMSysEntry handle, uint options)
        {
            m_LastError = CmError.RuntimeNoLicense;
            return new CmBoxInfo[0];
        }

        public CmBoxEntry2[] CmGetBoxContents2(HCMSysEntry handle, CmGetBoxContentsOption option, uint firmCode, CmBoxInfo box)
        {
            m_LastError = CmError.RuntimeNoLicense;
            return new CmBoxEntry2[0];
        }

        public object CmGetInfo(HCMSysEntry handle, CmGetInfoOption option)
        {
            m_LastError = CmError.RuntimeNoLicense;
            return null;
        }

        public bool CmRelease(HCMSysEntry handle)
        {
            return handle != null;
        }

        public CmError CmGetLastErrorCode2()
        {
            return m_LastError;
        }

        public string CmGetLastErrorText()
        {
            switch (m_LastError)
            {
                case CmError.NoError: return "No error";
                case CmError.ModuleNotFound: return "The requested product item was not found in any licence container";
                default: return "No licence container is available";
            }
        }
    }
}
