/*
 * Bit flags for hotkey modifiers, combinable because each is a distinct power of two.
 */
using System;
namespace QRClipboard.Domain
{
    [Flags()]
    public enum ModifierKeys : uint 
    {
        Alt = 1,
        Control = 2,
        Shift = 4,
        Win = 8
    }
}
