/*
 * Interop types for saved-game calls: callback delegates for success, byte buffers and game lists,
 * plus a struct whose strings marshal as null-terminated ANSI strings.
 */
using System;
using System.Runtime.InteropServices;

// Define the delegate
public delegate void boolCallbackDelegate(bool success);

public delegate void byteArrayPtrCallbackDelegate(IntPtr dataPtr, int length);

public delegate void saveGamesCallbackDelegate(IntPtr gamesPtr, long length);

// Define the SavedGameDataGameCenter struct
[Serializable]
public struct SavedGameDataGameCenter
{
    [MarshalAs(UnmanagedType.LPStr)] public string deviceName;
    [MarshalAs(UnmanagedType.LPStr)] public string name;
    public double modificationDate;
}
