// Puts the slaves that the first board finds into its scan list and prints the input each echoes.
using System;
using System.Runtime.CompilerServices;
using static DNM100x64_DotNet.DNM100;

// poll holds the poll connection type as a byte, because the connection, write and read calls all
// take the connection type as a byte.
byte total = 0, board = 0, poll = (byte)ConType.ConType_Poll;
ushort found = 0, len = 0;
byte[] ids = new byte[8], macs = new byte[64], data = new byte[512];
ushort[] ins = new ushort[64], outs = new ushort[64];
// board is assigned from ids[0] inside the condition, and || skips activation when counting boards
// fails; either failure ends the program with exit code 1.
if (!Ok(DNM100_TotalDNM100Board(ref total, ids)) || !Ok(DNM100_ActiveBoard(board = ids[0])))
    return 1;
Ok(DNM100_SetMasterMACID(board, 0));
Ok(DNM100_SetBaudRate(board, 0));
if (Ok(DNM100_SearchAllDevices(board)))
{
    // Waits in 100 ms steps until the search reports no error.
    while (DNM100_IsSearchOK(board) != DNMXS_NoError)
        System.Threading.Thread.Sleep(100);
    // The device-type array is throwaway; if the search call fails, found stays 0 and both loops
    // below do nothing.
    Ok(DNM100_GetSearchedDevices(board, ref found, macs, new byte[64], ins, outs));
}
for (int k = 0; k < found; k++)
{
    Ok(DNM100_AddDevice(board, macs[k], 100));
    Ok(DNM100_AddIOConnection(board, macs[k], poll, ins[k], outs[k], 10));
}
Ok(DNM100_StartAllDevice(board));
for (int k = 0; k < found; k++)
{
    for (int i = 0; i < outs[k]; i++)
        data[i] = (byte)(macs[k] * 16 + i);
    Ok(DNM100_WriteOutputData(board, macs[k], poll, outs[k], data));
    if (Ok(DNM100_ReadInputData(board, macs[k], poll, ref len, data)))
        Console.WriteLine($"MAC {macs[k]} input: {BitConverter.ToString(data, 0, len)}");
}
Ok(DNM100_StopAllDevice(board));
Ok(DNM100_CloseBoard(board));
return 0;

// CallerArgumentExpression fills call with the argument's source text, so each printed error names
// the call that failed.
static bool Ok(uint code, [CallerArgumentExpression("code")] string call = "")
{
    if (code != DNMXS_NoError)
        Console.WriteLine($"{call}: error {code}");
    return code == DNMXS_NoError;
}
