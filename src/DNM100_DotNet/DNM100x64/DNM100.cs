/*
 * Exposes the functions of the native DNM100x64.dll library to .NET as static extern methods,
 * together with numeric code constants and a connection-type enumeration. Each method is a thin
 * P/Invoke declaration that passes arguments by value, by pointer (ref parameters) or as array
 * pointers, and each returns a uint. The class keeps no state of its own: every call names its
 * board by BoardNo and, where needed, its device by DesMACID. Callers allocate every array
 * argument themselves, because the library receives only a pointer and never the managed length.
 */
using System.Runtime.InteropServices;

namespace DNM100x64_DotNet
{
    public class DNM100
    {
        /// <summary>
        /// The six ref uint parameters are passed as pointers, so the native function can write its
        /// values straight into the caller's variables.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetBoardInf(byte BoardNo, ref uint dwVID, ref uint dwDID, ref uint dwSVID, ref uint dwSDID, ref uint dwSAuxID, ref uint dwIrqNo);
        /// <summary>
        /// TotalBoards comes back by reference, and BoardIDList is passed as a pointer to its first
        /// element. The array must already have room for as many IDs as the library may write.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_TotalDNM100Board(ref byte TotalBoards, [In, Out] byte[] BoardIDList);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_ActiveBoard(byte BoardNo);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_CloseBoard(byte BoardNo);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetDLLVersion();
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetFirmwareVersion(byte BoardNo);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_ResetFirmware(byte BoardNo);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetMasterMACID(byte BoardNo);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_SetMasterMACID(byte BoardNo, byte MasterMACID);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetBaudRate(byte BoardNo);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_SetBaudRate(byte BoardNo, byte BaudRate);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetMasterStatus(byte BoardNo);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetSlaveStatus(byte BoardNo, byte DesMACID);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_StartDevice(byte BoardNo, byte DesMACID);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_StopDevice(byte BoardNo, byte DesMACID);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_StartAllDevice(byte BoardNo);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_StopAllDevice(byte BoardNo);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_AddDevice(byte BoardNo, byte DesMACID, ushort Explicit_EPR);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_RemoveDevice(byte BoardNo, byte DesMACID);
        /// <summary>
        /// ConType is taken as a byte. Pass a member of the ConType enum below with a cast; for
        /// example, (byte)ConType.ConType_Poll sends 1.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_AddIOConnection(byte BoardNo, byte DesMACID, byte ConType, ushort DeviceInputLen, ushort DeviceOutputLen, ushort EPR);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_RemoveIOConnection(byte BoardNo, byte DesMACID, byte ConType);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetAttribute(byte BoardNo, byte DesMACID, byte ClassID, byte InstanceID, byte AttributeID);
        /// <summary>
        /// Same shape as DNM100_GetAttribute, except that ClassID and InstanceID are ushort, so
        /// identifiers above 255 can be passed. With the byte version, 300 would need a cast that
        /// wraps it to 44.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetAttributeW(byte BoardNo, byte DesMACID, ushort ClassID, ushort InstanceID, byte AttributeID);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_IsGetAttributeOK(byte BoardNo, byte DesMACID);
        /// <summary>
        /// DataLen is passed by reference, so the library can read the caller's value and write a
        /// new one back. DATA is filled through a pointer, so its capacity must cover whatever
        /// length is written.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetAttributeValue(byte BoardNo, byte DesMACID, ref ushort DataLen, [In, Out] byte[] DATA);
        /// <summary>
        /// DataLen tells the library how many bytes of DATA to use. It must not exceed DATA.Length,
        /// since the marshaller passes only a pointer and never compares the two.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_SetAttribute(byte BoardNo, byte DesMACID, byte ClassID, byte InstanceID, byte AttributeID, ushort DataLen, [In, Out] byte[] DATA);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_SetAttributeW(byte BoardNo, byte DesMACID, ushort ClassID, ushort InstanceID, byte AttributeID, ushort DataLen, [In, Out] byte[] DATA);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_IsSetAttributeOK(byte BoardNo, byte DesMACID);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_ClearAllConfig(byte BoardNo);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_SearchAllDevices(byte BoardNo);
        /// <summary>
        /// ListCount travels separately from the array. It should equal the number of MAC IDs
        /// actually placed in DesMACIDList, for example 3 for three entries.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_SearchSpecificDevice(byte BoardNo, ushort ListCount, [In, Out] byte[] DesMACIDList);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_IsSearchOK(byte BoardNo);
        /// <summary>
        /// Four arrays are filled through pointers while TotalDevices comes back by reference. Each
        /// array needs room for every device the library may report, because none of their lengths
        /// reach native code.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetSearchedDevices(byte BoardNo, ref ushort TotalDevices, [In, Out] byte[] DesMACID, [In, Out] byte[] Type, [In, Out] ushort[] DeviceInputLen, [In, Out] ushort[] DeviceOutputLen);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetDeviceInfoFromScanList(byte BoardNo, byte DesMACID, ref ushort ListCount, [In, Out] byte[] ConnectionTypeList, [In, Out] ushort[] InputDataLenList, [In, Out] ushort[] OutputDataLenList, [In, Out] ushort[] EPRList);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetScanList(byte BoardNo, ref ushort TotalDevices, [In, Out] byte[] DesMACIDList, [In, Out] byte[] ConnectionTypeList, [In, Out] ushort[] InputDataLenList, [In, Out] ushort[] OutputDataLenList, [In, Out] ushort[] EPR_List);
        /// <summary>
        /// Here the five arrays are inputs, and ListCount gives how many entries of each are read,
        /// so every array must hold at least ListCount elements.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_ImportEEPROM(byte BoardNo, ushort ListCount, [In, Out] byte[] DesMACIDList, [In, Out] byte[] ConnectionTypeList, [In, Out] ushort[] InputDataLenList, [In, Out] ushort[] OutputDataLenList, [In, Out] ushort[] EPR_List);
        /// <summary>
        /// IOLen is passed by reference, so the library can update it along with the bytes it
        /// writes into IODATA.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_ReadInputData(byte BoardNo, byte DesMACID, byte ConType, ref ushort IOLen, [In, Out] byte[] IODATA);
        /// <summary>
        /// Unlike the read calls, IOLen is passed by value here and only states how many bytes of
        /// IODATA to send.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_WriteOutputData(byte BoardNo, byte DesMACID, byte ConType, ushort IOLen, [In, Out] byte[] IODATA);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_SendExplicitMSG(byte BoardNo, byte DesMACID, byte ServiceID, byte ClassID, byte InstanceID, ushort DataLen, [In, Out] byte[] DATA);
        /// <summary>
        /// Twin of DNM100_SendExplicitMSG that takes ushort ClassID and InstanceID where that one
        /// takes byte.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_SendExplicitMSG_W(byte BoardNo, byte DesMACID, byte ServiceID, ushort ClassID, ushort InstanceID, ushort DataLen, [In, Out] byte[] DATA);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_IsExplicitMSGRespOK(byte BoardNo, byte DesMACID);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_GetExplicitMSGRespValue(byte BoardNo, byte DesMACID, ref ushort DataLen, [In, Out] byte[] DATA);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_ReadbackOutputData(byte BoardNo, byte DesMACID, byte ConType, ref ushort IOLen, [In, Out] byte[] IODATA);
        /// <summary>
        /// These area calls address data by Offset and DataLen rather than by device and connection
        /// type. DataArray must hold at least DataLen bytes.
        /// </summary>
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_ReadInputArea(byte BoardNo, ushort Offset, ushort DataLen, [In, Out] byte[] DataArray);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_WriteOutputArea(byte BoardNo, ushort Offset, ushort DataLen, [In, Out] byte[] DataArray);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_ReadbackOutputArea(byte BoardNo, ushort Offset, ushort DataLen, [In, Out] byte[] DataArray);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_PauseIOConnection(byte BoardNo, byte DesMACID);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_ResumeIOConnection(byte BoardNo, byte DesMACID);
        [DllImport("DNM100x64.dll")] public static extern uint DNM100_DisableKeepAliveMsg(byte BoardNo, byte DesMACID);

        #region BOARD_ERROR
        /// <summary>
        /// BOARD RELATED ERROR CODE(1XXXX)
        /// </summary>
        public static uint DriverError = 10001;
        /// <summary>
        /// These fields are public static but neither readonly nor const, so any code can reassign
        /// them at run time, and comparisons elsewhere see whatever value is current.
        /// </summary>
        public static uint ActiveBoardError = 10002;
        public static uint BoardNumberError = 10003;
        public static uint PortNumberError = 10004;
        public static uint InitError = 10007;
        public static uint SoftBufferIsEmpty = 10021;
        public static uint SoftBufferIsFull = 10022;
        public static uint TimeOut = 10023;
        public static uint SetCyclicMsgFailure = 10024;
        public static uint DpramOverRange = 10025;
        public static uint NoDpramCmd = 10026;
        public static uint ModeError = 10027;
        public static uint NoFileInside = 10030;
        public static uint DownloadFailure = 10031;
        public static uint EEPROMDamage = 10032;
        public static uint NotEnoughSpace = 10033;
        public static uint StillDownloading = 10034;
        public static uint BoardModeError = 10035;
        public static uint CardTypeError = 10036;
        #endregion

        #region MASTER_ERROR
        /// <summary>
        /// Values in this group are 0 for no error, 1000 to 1154 for named conditions, and 5000 for
        /// an unknown one.
        /// </summary>
        public static uint DNMXS_NoError = 0;
        public static uint DNMXS_UnKnowError = 5000;
        public static uint DNMXS_BoardNotActive = 1000;
        public static uint DNMXS_OnlineError = 1001;
        public static uint DNMXS_CANBusError = 1002;
        public static uint DNMXS_MACIDError = 1050;
        public static uint DNMXS_BaudRateError = 1051;
        public static uint DNMXS_ConnectionTypeError = 1052;
        public static uint DNMXS_DuplicMasterMACID = 1053;
        public static uint DNMXS_EEPROMError = 1054;
        public static uint DNMXS_NowScanning = 1055;
        public static uint DNMXS_ScanListError = 1056;
        public static uint DNMXS_DeviceExist = 1057;
        public static uint DNMXS_DeviceNotExist = 1058;
        public static uint DNMXS_MapTableError = 1059;
        public static uint DNMXS_ExplicitNotAllocate = 1100;
        public static uint DNMXS_PollNotAllocate = 1101;
        public static uint DNMXS_BitStrobeNotAllocate = 1102;
        public static uint DNMXS_COSNotAllocate = 1103;
        public static uint DNMXS_CyclicNotAllocate = 1104;
        public static uint DNMXS_PollAlreadyExist = 1105;
        public static uint DNMXS_BitStrobeAlreadyExist = 1106;
        public static uint DNMXS_COSAlreadyExist = 1107;
        public static uint DNMXS_CyclicAlreadyExist = 1108;
        public static uint DNMXS_CommunicationPause = 1109;
        public static uint DNMXS_SlaveNoResp = 1150;
        public static uint DNMXS_WaitForSlaveResp = 1151;
        public static uint DNMXS_SlaveRespError = 1152;
        public static uint DNMXS_OutputDataLenError = 1153;
        public static uint DNMXS_InputDataLenError = 1154;
        /// <summary>
        /// Listed last but numbered 1003, so declaration order does not follow the numeric order of
        /// the codes.
        /// </summary>
        public static uint DNMXS_Booting = 1003;
        #endregion
        #region MACRO
        /// <summary>
        /// COMMUNICATION CONNECTION TYPE
        /// </summary>
        public enum ConType
        {
            /// <summary>
            /// Values run from 0 for explicit through 4 for cyclic with no gaps. They reach the
            /// byte ConType parameters only through an explicit cast.
            /// </summary>
            ConType_Explicit = 0,
            ConType_Poll = 1,
            ConType_BitStrobe = 2,
            ConType_COS = 3,
            ConType_Cyclic = 4,
        }
        #endregion
    }
}
