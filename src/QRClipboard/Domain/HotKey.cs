using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace QRClipboard.Domain
{
    /// <summary>
    /// A system-wide hotkey registered for its owner form's window. Each instance has its own id,
    /// so several hotkeys can share one owner; the WM_HOTKEY message carrying that id raises
    /// HotKeyPressed. Where user32 is missing (Mono on Linux) the hotkey stays unregistered.
    /// </summary>
    public class HotKey : IMessageFilter, IDisposable
    {
        /// <summary>Modifier flags, with the values of <see cref="ModifierKeys"/>.</summary>
        [Flags]
        public enum KeyModifiers : uint
        {
            Alt = ModifierKeys.Alt,
            Control = ModifierKeys.Control,
            Shift = ModifierKeys.Shift,
            Windows = ModifierKeys.Win
        }

        private const int WM_HOTKEY = 0x0312;
        private static int lastId;

        private readonly int id;
        private Form ownerForm;
        private KeyModifiers keyModifier;
        private Keys key;
        private IntPtr registeredHandle = IntPtr.Zero;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        public HotKey(Form ownerForm)
        {
            this.id = Interlocked.Increment(ref lastId);
            this.ownerForm = ownerForm;
            Application.AddMessageFilter(this);
        }

        public event KeyEventHandler HotKeyPressed;

        public Form OwnerForm
        {
            get { return ownerForm; }
            set { ownerForm = value; Register(); }
        }

        public KeyModifiers KeyModifier
        {
            get { return keyModifier; }
            set { keyModifier = value; Register(); }
        }

        public Keys Key
        {
            get { return key; }
            set { key = value; Register(); }
        }

        /// <summary>Raises HotKeyPressed for a WM_HOTKEY message with this hotkey's id.</summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_HOTKEY || m.WParam.ToInt64() != id)
            {
                return false;
            }

            var handler = HotKeyPressed;
            if (handler != null)
            {
                handler(this, new KeyEventArgs(key | ToKeys(keyModifier)));
            }
            return true;
        }

        public void Dispose()
        {
            Unregister();
            Application.RemoveMessageFilter(this);
        }

        private static Keys ToKeys(KeyModifiers modifiers)
        {
            Keys keys = Keys.None;
            if ((modifiers & KeyModifiers.Alt) != 0) keys |= Keys.Alt;
            if ((modifiers & KeyModifiers.Control) != 0) keys |= Keys.Control;
            if ((modifiers & KeyModifiers.Shift) != 0) keys |= Keys.Shift;
            if ((modifiers & KeyModifiers.Windows) != 0) keys |= Keys.LWin;
            return keys;
        }

        /// <summary>(Re-)registers the combination once a key and an owner are set.</summary>
        private void Register()
        {
            Unregister();
            if (key == Keys.None || ownerForm == null || ownerForm.IsDisposed)
            {
                return;
            }

            try
            {
                IntPtr handle = ownerForm.Handle;
                if (RegisterHotKey(handle, id, (uint)keyModifier, (uint)key))
                {
                    registeredHandle = handle;
                }
            }
            catch (EntryPointNotFoundException)
            {
                // no user32 here (Mono on Linux): the hotkey stays unregistered
            }
            catch (DllNotFoundException)
            {
            }
        }

        private void Unregister()
        {
            if (registeredHandle != IntPtr.Zero)
            {
                UnregisterHotKey(registeredHandle, id);
                registeredHandle = IntPtr.Zero;
            }
        }
    }
}
