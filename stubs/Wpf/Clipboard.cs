// Stand-in for WPF's System.Windows.Clipboard (PresentationCore, which Mono lacks): the members
// the program calls, handed on to System.Windows.Forms.Clipboard.
namespace System.Windows
{
    /// <summary>
    /// Xaml has no Windows Forms counterpart, so calls given it throw here, while WPF accepts it.
    /// </summary>
    public enum TextDataFormat
    {
        Text,
        UnicodeText,
        Rtf,
        Html,
        CommaSeparatedValue,
        Xaml
    }

    public static class Clipboard
    {
        public static bool ContainsText()
        {
            return System.Windows.Forms.Clipboard.ContainsText();
        }

        public static bool ContainsText(TextDataFormat format)
        {
            return System.Windows.Forms.Clipboard.ContainsText(ToForms(format));
        }

        public static string GetText()
        {
            return System.Windows.Forms.Clipboard.GetText();
        }

        public static string GetText(TextDataFormat format)
        {
            return System.Windows.Forms.Clipboard.GetText(ToForms(format));
        }

        private static System.Windows.Forms.TextDataFormat ToForms(TextDataFormat format)
        {
            return (System.Windows.Forms.TextDataFormat)format;
        }
    }
}
