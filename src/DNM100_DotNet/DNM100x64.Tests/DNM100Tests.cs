/*
 * Drives board 0 against the slaves described in slaves.runsettings. xUnit builds a new instance
 * for each fact, so the constructor resets the board before every test: it clears the config and
 * puts MACs 1 and 2 into the scan list, each with a type-1 connection. The helpers share the
 * arrays and the count and len fields, which the ref calls set. Because of this, Rows and Data
 * describe whichever call wrote to them last. Error facts pair each call with its expected code,
 * in order.
 */
using System.Linq;
using Xunit;
using static DNM100x64_DotNet.DNM100;
using static Xunit.Assert;

namespace DNM100x64_DotNet.Tests
{
    // slaves.runsettings: MAC 1 has 4 input and 2 output bytes, MAC 2 has 3 and 6; MAC 9 is absent.
    public class DNM100Tests
    {
        readonly byte[] macs = new byte[320], types = new byte[320], data = new byte[80];
        readonly ushort[] ins = new ushort[320], outs = new ushort[320], eprs = new ushort[320];
        ushort count, len;

        public DNM100Tests()
        {
            // Arguments run left to right before Ok checks them, so a failing call does not stop
            // the ones after it.
            Ok(DNM100_ActiveBoard(0), DNM100_SetMasterMACID(0, 0), DNM100_ClearAllConfig(0), DNM100_AddDevice(0, 1, 100), DNM100_AddIOConnection(0, 1, 1, 4, 2, 10),
                DNM100_AddDevice(0, 2, 100), DNM100_AddIOConnection(0, 2, 1, 3, 6, 10));
        }

        /// <summary>
        /// new uint[n] is all zeros, so this asserts that every code is zero, and a failure shows
        /// which position broke.
        /// </summary>
        static void Ok(params uint[] codes) => Equal(new uint[codes.Length], codes);

        /// <summary>
        /// Formats each row as mac:type:in:out, so "1:1:4:2" means MAC 1, connection type 1, 4
        /// input and 2 output bytes.
        /// </summary>
        string Rows() => string.Join(" ", Enumerable.Range(0, count).Select(k => $"{macs[k]}:{types[k]}:{ins[k]}:{outs[k]}"));

        string ScanList()
        {
            Ok(DNM100_GetScanList(0, ref count, macs, types, ins, outs, eprs));
            return Rows();
        }

        byte[] Data => data.Take(len).ToArray();

        [Fact]
        public void SetsUpTheBoard()
        {
            byte total = 0;
            uint id = 0;
            // The same id receives all six board-info outputs, so only the return code is checked.
            Ok(DNM100_TotalDNM100Board(ref total, data), DNM100_GetBoardInf(data[0], ref id, ref id, ref id, ref id, ref id, ref id), DNM100_ActiveBoard(data[0]),
                DNM100_SetMasterMACID(0, 63), DNM100_SetBaudRate(0, 2), DNM100_GetMasterStatus(0));
            Equal(new uint[] { 1, 63, 2 }, new[] { total, DNM100_GetMasterMACID(0), DNM100_GetBaudRate(0) });
            True(DNM100_GetDLLVersion() > 0);
            InRange(DNM100_GetFirmwareVersion(0), 0x230u, 999u);
            Ok(DNM100_SetMasterMACID(0, 5), DNM100_SetBaudRate(0, 0), DNM100_CloseBoard(0));
            // After CloseBoard the master MAC reads as 1000, and after reactivation the values set
            // before closing come back.
            Equal(1000u, DNM100_GetMasterMACID(0));
            Ok(DNM100_ActiveBoard(0));
            Equal(new uint[] { 5, 0 }, new[] { DNM100_GetMasterMACID(0), DNM100_GetBaudRate(0) });
        }

        [Fact]
        public void BoardCallsAnswerTheirErrors()
        {
            uint id = 0;
            // Board 1 does not exist and gives 10003, MAC 64 gives 1050, and baud code 3 gives
            // 1051.
            Equal(new uint[] { 10003, 10003, 10003, 1050, 1051 }, new[] { DNM100_GetBoardInf(1, ref id, ref id, ref id, ref id, ref id, ref id), DNM100_ActiveBoard(1),
                DNM100_GetMasterStatus(1), DNM100_SetMasterMACID(0, 64), DNM100_SetBaudRate(0, 3) });
        }

        [Fact]
        public void BuildsTheScanList()
        {
            // The EPR list is 100 for the device, then 10 and 20 for its two connections in the
            // order they were added.
            Ok(DNM100_AddIOConnection(0, 1, 3, 1, 1, 20), DNM100_GetDeviceInfoFromScanList(0, 1, ref count, types, ins, outs, eprs));
            Equal(new ushort[] { 100, 10, 20 }, eprs.Take(count));
            string all = ScanList();
            // Each device row has type 0 and zero sizes and comes before its connections, while
            // the type-3 connection added later goes last.
            Equal("1:0:0:0 1:1:4:2 2:0:0:0 2:1:3:6 1:3:1:1", all);
            // Importing the five rows that ScanList just read rebuilds the same list.
            Ok(DNM100_ClearAllConfig(0), DNM100_ImportEEPROM(0, 5, macs, types, ins, outs, eprs));
            Equal(all, ScanList());
            Ok(DNM100_RemoveIOConnection(0, 1, 1), DNM100_RemoveDevice(0, 2));
            // Removing device 2 also drops its connection.
            Equal("1:0:0:0 1:3:1:1", ScanList());
        }

        [Fact]
        public void RunsTheDevices()
        {
            // MAC 9 has no slave. MAC 1, paused without keep-alive, reports 1109, while the
            // stopped MAC 2 and the absent MAC 9 report 1150.
            Ok(DNM100_AddDevice(0, 9, 0), DNM100_StartAllDevice(0), DNM100_DisableKeepAliveMsg(0, 1), DNM100_StopDevice(0, 2), DNM100_PauseIOConnection(0, 1));
            Equal(new uint[] { 1109, 1150, 1150 }, new[] { DNM100_GetSlaveStatus(0, 1), DNM100_GetSlaveStatus(0, 2), DNM100_GetSlaveStatus(0, 9) });
            Ok(DNM100_ResumeIOConnection(0, 1), DNM100_StartDevice(0, 2), DNM100_GetSlaveStatus(0, 1), DNM100_GetSlaveStatus(0, 2), DNM100_StopAllDevice(0));
            Equal(1150u, DNM100_GetSlaveStatus(0, 1));
        }

        [Fact]
        public void SearchesTheNetwork()
        {
            Ok(DNM100_SearchAllDevices(0), DNM100_IsSearchOK(0), DNM100_GetSearchedDevices(0, ref count, macs, types, ins, outs));
            Equal("1:1:4:2 2:1:3:6", Rows());
            Ok(DNM100_SearchSpecificDevice(0, 2, new byte[] { 2, 9 }), DNM100_GetSearchedDevices(0, ref count, macs, types, ins, outs));
            Equal("2:1:3:6", Rows());
        }

        [Fact]
        public void ScanListCallsAnswerTheirErrors()
        {
            // In order: MAC 64 is rejected by both calls, MAC 0 collides with the master, MAC 1 is
            // a duplicate, and MAC 3 is not listed. Connection type 5 is invalid, the poll
            // connection is a duplicate, and type 3 is missing. An input of 506 is too long while
            // 505/504 is accepted, and an import naming MAC 5 fails.
            Equal(new uint[] { 1050, 1050, 1053, 1057, 1058, 1052, 1105, 1103, 1059, 0, 1058 }, new[] { DNM100_AddDevice(0, 64, 0),
                DNM100_SearchSpecificDevice(0, 1, new byte[] { 64 }), DNM100_AddDevice(0, 0, 0), DNM100_AddDevice(0, 1, 0), DNM100_StartDevice(0, 3),
                DNM100_AddIOConnection(0, 1, 5, 1, 1, 0), DNM100_AddIOConnection(0, 1, 1, 1, 1, 0), DNM100_RemoveIOConnection(0, 1, 3),
                DNM100_AddIOConnection(0, 1, 2, 506, 0, 0), DNM100_AddIOConnection(0, 1, 2, 505, 504, 0),
                DNM100_ImportEEPROM(0, 3, new byte[] { 1, 5, 2 }, new byte[] { 0, 1, 0 }, ins, outs, eprs) });
            // The failed import leaves only the MAC 1 device row.
            Equal("1:0:0:0", ScanList());
        }

        [Fact]
        public void ExchangesIOData()
        {
            // Each slave echoes its outputs as inputs, so MAC 2's 3 input bytes are its first
            // three outputs.
            Ok(DNM100_StartAllDevice(0), DNM100_WriteOutputData(0, 1, 1, 2, new byte[] { 1, 2 }), DNM100_WriteOutputData(0, 2, 1, 6, new byte[] { 3, 4, 5, 6, 7, 8 }),
                DNM100_ReadInputData(0, 2, 1, ref len, data));
            Equal(new byte[] { 3, 4, 5 }, Data);
            // MAC 2's outputs follow MAC 1's 2 bytes in the output area, so offset 2 overwrites
            // its first three.
            Ok(DNM100_PauseIOConnection(0, 2), DNM100_WriteOutputArea(0, 2, 3, new byte[] { 9, 9, 9 }), DNM100_ReadbackOutputData(0, 2, 1, ref len, data));
            Equal(new byte[] { 9, 9, 9, 6, 7, 8 }, Data);
            // Inputs are packed too: MAC 1 takes bytes 0–3, echoing 1, 2 and padded with zeros,
            // and MAC 2 starts at 4.
            Ok(DNM100_ReadInputArea(0, 0, len = 7, data));
            Equal(new byte[] { 1, 2, 0, 0, 3, 4, 5 }, Data);
            Ok(DNM100_ResumeIOConnection(0, 2), DNM100_ReadInputArea(0, 4, len = 3, data));
            Equal(new byte[] { 9, 9, 9 }, Data);
        }

        [Fact]
        public void IOCallsAnswerTheirErrors()
        {
            // Writing 3 bytes to a 2-byte output gives 1153, and reading an unconfigured
            // connection type gives 1102. Input from 510 for 3 bytes fails with 10025, while
            // output from 510 for 2 bytes passes.
            Equal(new uint[] { 1153, 1102, 10025, 0 }, new[] { DNM100_WriteOutputData(0, 1, 1, 3, data), DNM100_ReadInputData(0, 1, 2, ref len, data),
                DNM100_ReadInputArea(0, 510, 3, data), DNM100_WriteOutputArea(0, 510, 2, data) });
        }

        [Fact]
        public void ReadsAndWritesAttributes()
        {
            Ok(DNM100_SetAttributeW(0, 1, 1, 1, 3, 2, new byte[] { 7, 8 }), DNM100_IsSetAttributeOK(0, 1), DNM100_SetAttribute(0, 2, 1, 1, 3, 1, new byte[] { 9 }),
                DNM100_GetAttribute(0, 1, 1, 1, 3), DNM100_IsGetAttributeOK(0, 1), DNM100_GetAttributeValue(0, 1, ref len, data));
            Equal(new byte[] { 7, 8 }, Data);
            Ok(DNM100_GetAttributeW(0, 2, 1, 1, 3), DNM100_GetAttributeValue(0, 2, ref len, data));
            Equal(new byte[] { 9 }, Data);
            // Service 0x10 sets attribute 5 of class 4, instance 1 to 1, 2, and service 0x0E with
            // attribute 5 reads it back.
            Ok(DNM100_SendExplicitMSG(0, 1, 0x10, 4, 1, 3, new byte[] { 5, 1, 2 }), DNM100_IsExplicitMSGRespOK(0, 1),
                DNM100_SendExplicitMSG_W(0, 1, 0x0E, 4, 1, 1, new byte[] { 5 }), DNM100_GetExplicitMSGRespValue(0, 1, ref len, data));
            Equal(new byte[] { 1, 2 }, Data);
        }

        [Fact]
        public void ExplicitMessagesAnswerTheirErrors()
        {
            // These requests return 0 at send; their failures show up in the later status calls,
            // except for MAC 3, which is not listed and fails at once.
            Ok(DNM100_AddDevice(0, 9, 0), DNM100_GetAttributeW(0, 1, 1, 1, 99), DNM100_SendExplicitMSG(0, 2, 0x05, 1, 1, 1, data), DNM100_SetAttribute(0, 9, 1, 1, 3, 1, data));
            Equal(new uint[] { 1152, 1152, 1150, 1058 }, new[] { DNM100_IsGetAttributeOK(0, 1), DNM100_IsExplicitMSGRespOK(0, 2), DNM100_IsSetAttributeOK(0, 9),
                DNM100_SendExplicitMSG(0, 3, 0x0E, 1, 1, 1, data) });
        }
    }
}
