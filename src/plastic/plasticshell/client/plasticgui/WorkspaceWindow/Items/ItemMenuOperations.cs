/*
 * Bit flags for item menu actions, one bit each from 1 up to 1 << 21, so any combination fits in
 * one int and None (0) means no action; for example, Add | Delete sets bits 15 and 17.
 */
using System;

namespace PlasticGui.WorkspaceWindow.Items
{
    [Flags]
    public enum ItemMenuOperations
    {
        None = 0,
        CopyFilePath = 1 << 0,
        CopyLink = 1 << 1,
        UndoCheckout = 1 << 2,
        EditXlink = 1 << 3,
        DiffWithPrevious = 1 << 4,
        Rename = 1 << 5,
        ViewPathPermissions = 1 << 6,
        ShowAnnotate = 1 << 7,
        ShowHistory = 1 << 8,
        NewFile = 1 << 9,
        NewDirectory = 1 << 10,
        CreateXlink = 1 << 11,
        Paste = 1 << 12,
        SetTxtRevisionType = 1 << 13,
        SetBinRevisionType = 1 << 14,
        Add = 1 << 15,
        AddRecursive = 1 << 16,
        Delete = 1 << 17,
        Cut = 1 << 18,
        Checkin = 1 << 19,
        Checkout = 1 << 20,
        LockAndCheckout = 1 << 21
    }
}
