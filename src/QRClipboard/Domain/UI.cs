/*
 * Converts window and rectangle geometry to and from comma-separated text and decides whether
 * saved bounds are visible enough to restore. SerializeWindowBounds and DeserializeWindowBounds
 * form a pair over the "screen:X,Y,Width,Height" format, and restoring goes through IsOnscreen
 * against the primary screen's working area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QRClipboard.Domain
{
    public static class UI
    {
        /// <summary>
        /// Only the rectangle's top-left corner is tested. For a working area of 0,0,1920,1040, a
        /// top of 1016 or more fails the 24-pixel bottom margin, and a left of exactly 0 fails the
        /// strict left test.
        /// </summary>
        public static bool IsOnscreen(Rectangle rect)
        {
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;

            if (rect.Top >= workingArea.Top)
            {
                if (rect.Left < workingArea.Left + workingArea.Width)
                {
                    if (rect.Top < workingArea.Top + workingArea.Height - 24)
                    {
                        if (rect.Left > workingArea.Left)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static string SerializeWindowBounds(Form form)
        {
            Screen currentScreen = Screen.FromControl(form);
            // Location and Size are what get stored.
            Rectangle bounds = new Rectangle(form.Location, form.Size);

            // The prefix is "0" for the primary screen and "1" for any other, so a 800x600 form at
            // 100,50 on the primary screen gives "0:100,50,800,600".
            return string.Format("{0}:{1},{2},{3},{4}",
                currentScreen.Primary ? "0" : "1",
                bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }

        public static bool DeserializeWindowBounds(Form form, string bounds)
        {
            bool success = false;

            // Every rejected input returns false and leaves the form where it is.
            if (!string.IsNullOrEmpty(bounds))
            {
                string[] splitBounds = bounds.Split(':');

                if (splitBounds.Length == 2)
                {
                    int screenNumber = 0;
                    // An unparsable screen prefix leaves screenNumber at 0.
                    int.TryParse(splitBounds[0], out screenNumber);

                    var primaryScreen = Screen.PrimaryScreen;
                    var secondaryScreen = screenNumber == 0 || Screen.AllScreens.Length < 2 ? Screen.PrimaryScreen : Screen.AllScreens[1]; // on same screen , but is assumed the only way we can have a second screen

                    string[] bd = splitBounds[1].Split(',');

                    if (bd.Length == 4)
                    {
                        int[] deserializedBounds = new int[4];

                        bool valid = false;
                        // The loop stops at the first part that is not an integer, so valid
                        // becomes true only after all four parts parse.
                        for (int i = 0; i < 4; i++)
                        {
                            int b = 0;
                            if (!int.TryParse(bd[i], out b))
                            {
                                break;
                            }
                            else
                            {
                                deserializedBounds[i] = b;

                                if (i == 3)
                                {
                                    valid = true;
                                }
                            }
                        }

                        if (valid)
                        {
                            Rectangle deserializedBoundsRect = new Rectangle(deserializedBounds[0], deserializedBounds[1], deserializedBounds[2], deserializedBounds[3]);

                            // The stored position is checked against the primary screen whatever
                            // the prefix says.
                            if (UI.IsOnscreen(deserializedBoundsRect))
                            {
                                form.SetDesktopBounds(deserializedBounds[0], deserializedBounds[1], deserializedBounds[2], deserializedBounds[3]);
                                success = true;
                            }
                        }
                    }
                }
            }

            return success;
        }

        public static string RectToString(Rectangle rect)
        {
            // The "EMPTY" marker lets StringToRect give back Rectangle.Empty.
            if (rect == Rectangle.Empty)
            {
                return "EMPTY";
            }

            return string.Format("{0},{1},{2},{3}",
                rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static Rectangle StringToRect(string s)
        {
            // The check trims and ignores case, so " empty " also gives Rectangle.Empty.
            if (string.IsNullOrEmpty(s) || s.Trim().ToUpper() == "EMPTY")
            {
                return Rectangle.Empty;
            }

            // Text without exactly four integer parts also gives Rectangle.Empty, so callers
            // cannot tell bad text from a stored empty rectangle.
            string[] bd = s.Split(',');

            if (bd.Length == 4)
            {
                int[] components = new int[4];

                bool valid = false;
                for (int i = 0; i < 4; i++)
                {
                    int b = 0;
                    if (!int.TryParse(bd[i], out b))
                    {
                        break;
                    }
                    else
                    {
                        components[i] = b;

                        if (i == 3)
                        {
                            valid = true;
                        }
                    }
                }

                if (valid)
                {
                    return new Rectangle(components[0], components[1], components[2], components[3]);
                }
            }

            return Rectangle.Empty;
        }

        
    }




}
