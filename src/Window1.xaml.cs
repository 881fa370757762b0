using System;
using System.Configuration;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

using AxSIGPLUSLib;

namespace sigPlus_wpfDemo
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// These are GDI bitmap handles from GetHbitmap. They are passed to the pad as Int32
        /// values, so they must fit in 32 bits.
        /// </summary>
        private IntPtr sign, ok, clear, please;
        /// <summary>
        /// screen holds the page state: 1 is the first terms page and 2 is the second terms page
        /// and signing page. Window1_PenUp branches on it to decide what each hotspot does.
        /// </summary>
        private Int32 lcdX, lcdY, lcdSize, screen;
        private string data, data2;

        /// <summary>
        /// Frees a GDI bitmap handle made by GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    
        public Window1()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            axSigPlus1.TabletState = 0;
        }

        private void cmdStart_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The handles from an earlier Start are freed before new ones replace them.
            DeleteObject(sign);
            DeleteObject(ok);
            DeleteObject(clear);
            DeleteObject(please);

            System.Drawing.Bitmap signBitmap = new System.Drawing.Bitmap(AppDomain.CurrentDomain.BaseDirectory + "\\Sign.bmp");
            System.Drawing.Bitmap okBitmap = new System.Drawing.Bitmap(AppDomain.CurrentDomain.BaseDirectory + "\\OK.bmp");
            System.Drawing.Bitmap clearBitmap = new System.Drawing.Bitmap(AppDomain.CurrentDomain.BaseDirectory + "\\CLEAR.bmp");
            System.Drawing.Bitmap pleaseBitmap = new System.Drawing.Bitmap(AppDomain.CurrentDomain.BaseDirectory + "\\please.bmp");

            sign = signBitmap.GetHbitmap();
            ok = okBitmap.GetHbitmap();
            clear = clearBitmap.GetHbitmap();
            please = pleaseBitmap.GetHbitmap();

            // GetHbitmap makes its own copy, so the bitmaps themselves are no longer needed.
            signBitmap.Dispose();
            okBitmap.Dispose();
            clearBitmap.Dispose();
            pleaseBitmap.Dispose();

            // Set tablet to active - this puts the LCD screen on the pad under
            // the control of the software.
            axSigPlus1.TabletState = 1;

            // Clear LCD screen completely first
            axSigPlus1.LCDCaptureMode = 2;
            axSigPlus1.LCDRefresh(0, 0, 0, 240, 64);

            // Paste the "Sign" bitmap into the LCD screen
            axSigPlus1.LCDWriteBitmap(1, 2, 0, 20, 240, 45, sign.ToInt32());

            // Paste the "OK" bitmap into the LCD screen
            axSigPlus1.LCDWriteBitmap(1, 2, 207, 4, 21, 12, ok.ToInt32());

            // Paste the "CLEAR" bitmap into the LCD screen
            axSigPlus1.LCDWriteBitmap(1, 2, 15, 4, 38, 11, clear.ToInt32());

            // Extracting LCD size information - INT16 to INT32 conversion
            lcdSize = axSigPlus1.GetLCDSize();
            // GetLCDSize packs width in the low 16 bits and height in the high 16 bits. For
            // example, a packed value of 0x004000F0 gives lcdX 240 and lcdY 64.
            lcdX = lcdSize & 0xFFFF;
            lcdY = (lcdSize >> 16) & 0xFFFF;

            // Setting terms that can be signed to
            data = "These are sample terms and conditions. Please press Continue.";

            // Setting up the LCD string to display
            axSigPlus1.LCDSetFont(15, 0, 0, 0, 0, 0, "Arial");

            string[] words = data.Split(' ');
            string sentence = "";
            string subSentence = "";
            int strLength;
            int strWidth;
            short locY = 0;

            // Word wrapping the manual way!
            for (int i = 0; i < words.Length; i++)
            {
                subSentence += words[i];

                strLength = axSigPlus1.GetLCDStringSize(subSentence);
                strWidth = strLength & 0xFFFF;

                // The check is strictly less than the LCD width, so text exactly as wide as the
                // screen is pushed to the next line.
                if (strWidth < lcdX)
                {
                    sentence = subSentence;

                    // The trailing space is kept only if the line still fits with it. Otherwise
                    // sentence keeps the text without the space, so the width check never counts a
                    // space that would run past the edge.
                    subSentence += " ";

                    strLength = axSigPlus1.GetLCDStringSize(subSentence);
                    strWidth = strLength & 0xFFFF;

                    if (strWidth < lcdX)
                    {
                        sentence = subSentence;
                    }
                }
                else
                {
                    axSigPlus1.LCDWriteString(0, 2, 0, locY, 5, 5, 0, sentence);

                    subSentence = "";
                    sentence = "";

                    // The height comes from the last measurement, which included the word that
                    // overflowed. It is added to the line position so the next line starts below
                    // the one just written.
                    short strHeight = (short)((strLength >> 16) & 0xFFFF);

                    locY += strHeight;

                    // Stepping back one index retries the word that did not fit, now at the start
                    // of an empty line. If one word alone is wider than lcdX, the line just
                    // written is empty and the same word is retried without end.
                    i--;
                }
            }

            // Whatever text is left when the loop ends has not been written yet. When words is
            // empty or every line was flushed, sentence is "" and nothing is drawn.
            if (sentence != "")
            {
                axSigPlus1.LCDWriteString(0, 2, 0, locY, 5, 5, 0, sentence);
            }

            // Prepare hotspots and LCD buttons
            axSigPlus1.LCDWriteString(0, 2, 15, 45, 5, 5, 0, "Continue");
            axSigPlus1.LCDWriteString(0, 2, 200, 45, 5, 5, 0, "Exit");
            // Hotspot 0 sits over "Continue" and hotspot 1 over "Exit" or "Back". The coordinates
            // must match the text drawn just above.
            axSigPlus1.KeyPadAddHotSpot(0, 1, 12, 40, 40, 15);
            axSigPlus1.KeyPadAddHotSpot(1, 1, 195, 40, 20, 15);

            // Enable the signature box for data collection
            axSigPlus1.ClearTablet();
            // A 1x1 LCD window and signature window keep ink out of the page while the terms are
            // shown. Only hotspot taps are acted on.
            axSigPlus1.LCDSetWindow(0, 0, 1, 1);
            axSigPlus1.SetSigWindow(1, 0, 0, 1, 1);

            // Set the event handler to watch for pen activity
            axSigPlus1.SetEventEnableMask(0x03);

            // Starting on page 1 makes the first Continue tap move to the second terms page.
            screen = 1;
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            axSigPlus1.PenDown += new System.EventHandler(Window1_PenDown);
            axSigPlus1.PenUp += new System.EventHandler(Window1_PenUp);
        }

        private void Window1_PenDown(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Every tap on a hotspot arrives here. The hotspots are checked in a fixed order, so only
        /// the first one found active is acted on.
        /// </summary>
        private void Window1_PenUp(object sender, System.EventArgs e)
        {
            // Process touch events - detected on the LCD screen, outside the area 
            // where ink is collected
            if (axSigPlus1.KeyPadQueryHotSpot(0) > 0)
            {
                if (screen == 1)
                {
                    short locY;
                    string sentence;
                    string subSentence;
                    int strLength, strWidth;
                    string[] words;

                    // Reset to collect new data
                    axSigPlus1.ClearSigWindow(1);
                    // This refreshes just the Continue label area so the tap is shown before the
                    // whole screen is cleared.
                    axSigPlus1.LCDRefresh(1, 16, 45, 50, 15);

                    axSigPlus1.ClearTablet();
                    axSigPlus1.LCDRefresh(0, 0, 0, 240, 64);

                    // Setting terms that can be signed to
                    data2 = "We'll bind the signature to all the displayed text. Please press Continue.";

                    // Setting up the LCD string to display
                    axSigPlus1.LCDSetFont(15, 0, 0, 0, 0, 0, "Arial");

                    words = data2.Split(' ');
                    sentence = "";
                    subSentence = "";
                    locY = 0;

                    // Word wrapping the manual way!
                    for (int i = 0; i < words.Length; i++)
                    {
                        subSentence += words[i];

                        strLength = axSigPlus1.GetLCDStringSize(subSentence);
                        strWidth = strLength & 0xFFFF;

                        if (strWidth < lcdX)
                        {
                            sentence = subSentence;

                            subSentence += " ";

                            strLength = axSigPlus1.GetLCDStringSize(subSentence);
                            strWidth = strLength & 0xFFFF;

                            // This is the same wrap rule as on the first page. A word is retried
                            // after each line break, and a word wider than the screen never
                            // finishes.
                            if (strWidth < lcdX)
                            {
                                sentence = subSentence;
                            }
                        }
                        else
                        {
                            axSigPlus1.LCDWriteString(0, 2, 0, locY, 5, 5, 0, sentence);

                            subSentence = "";
                            sentence = "";

                            short strHeight = (short)((strLength >> 16) & 0xFFFF);

                            locY += strHeight;

                            i--;
                        }
                    }

                    if (sentence != "")
                    {
                        axSigPlus1.LCDWriteString(0, 2, 0, locY, 5, 5, 0, sentence);
                    }

                    // Prepare hotspots and LCD buttons
                    axSigPlus1.LCDWriteString(0, 2, 15, 45, 5, 5, 0, "Continue");
                    axSigPlus1.LCDWriteString(0, 2, 200, 45, 5, 5, 0, "Back");

                    // Moving to page 2 means the next Continue tap goes to the signing screen and
                    // the next hotspot 1 tap goes back to page 1.
                    screen = 2;
                }
                else if (screen == 2)
                {
                    // Reset to collect new data
                    axSigPlus1.ClearSigWindow(1);
                    axSigPlus1.LCDRefresh(1, 16, 45, 50, 15);
                    axSigPlus1.LCDRefresh(2, 0, 0, 240, 64);

                    axSigPlus1.ClearTablet();

                    // The old hotspots are removed first. Otherwise Continue and Exit would stay
                    // active under the new Clear and OK buttons.
                    axSigPlus1.KeyPadClearHotSpotList();
                    axSigPlus1.KeyPadAddHotSpot(2, 1, 10, 5, 53, 17);
                    axSigPlus1.KeyPadAddHotSpot(3, 1, 197, 5, 19, 17);

                    // The signing area starts at row 22, below the Clear and OK buttons at the
                    // top, so a pen stroke there is not caught as a tap.
                    axSigPlus1.LCDSetWindow(0, 22, 238, 40);

                    // Make data collection box smaller
                    // Enable the signature box for data collection
                    axSigPlus1.SetSigWindow(1, 0, 22, 240, 40);
                }
            }
            else if (axSigPlus1.KeyPadQueryHotSpot(1) > 0)
            {
                if (screen == 1)
                {
                    // Exit button
                    axSigPlus1.ClearSigWindow(1);
                    axSigPlus1.LCDRefresh(1, 200, 45, 20, 15);

                    // Capture mode 1 keeps the pad on a blank screen after release instead of
                    // returning to its screen saver.
                    axSigPlus1.LCDCaptureMode = 1; // Don't return to screen saver
                    axSigPlus1.LCDRefresh(0, 0, 0, 240, 64);

                    // Releasing the tablet before Shutdown hands the pad back from software
                    // control.
                    axSigPlus1.TabletState = 0; // Release LCD pad from software control

                    // Close the application - remove it from memory
                    Application.Current.Shutdown();
                }
                else if (screen == 2)
                {
                    short locY;
                    string sentence;
                    string subSentence;
                    int strLength, strWidth;
                    string[] words;

                    // Back button
                    axSigPlus1.ClearSigWindow(1);
                    // This redraws just the Back label area so the tap is shown.
                    axSigPlus1.LCDRefresh(1, 200, 45, 25, 15);


                    axSigPlus1.ClearTablet();
                    axSigPlus1.LCDRefresh(0, 0, 0, 240, 64);

                    // Setting terms that can be signed to
                    data = "These are sample terms and conditions. Please press Continue.";

                    // Setting up the LCD string to display
                    axSigPlus1.LCDSetFont(15, 0, 0, 0, 0, 0, "Arial");

                    words = data.Split(' ');
                    sentence = "";
                    subSentence = "";
                    locY = 0;

                    // Word wrapping the manual way!
                    for (int i = 0; i < words.Length; i++)
                    {
                        subSentence += words[i];

                        strLength = axSigPlus1.GetLCDStringSize(subSentence);
                        strWidth = strLength & 0xFFFF;

                        if (strWidth < lcdX)
                        {
                            sentence = subSentence;

                            subSentence += " ";

                            strLength = axSigPlus1.GetLCDStringSize(subSentence);
                            strWidth = strLength & 0xFFFF;

                            if (strWidth < lcdX)
                            {
                                sentence = subSentence;
                            }
                        }
                        else
                        {
                            axSigPlus1.LCDWriteString(0, 2, 0, locY, 5, 5, 0, sentence);

                            subSentence = "";
                            sentence = "";

                            short strHeight = (short)((strLength >> 16) & 0xFFFF);

                            locY += strHeight;

                            i--;
                        }
                    }

                    if (sentence != "")
                    {
                        axSigPlus1.LCDWriteString(0, 2, 0, locY, 5, 5, 0, sentence);
                    }

                    // Prepare hotspots and LCD buttons
                    axSigPlus1.LCDWriteString(0, 2, 15, 45, 5, 5, 0, "Continue");
                    axSigPlus1.LCDWriteString(0, 2, 200, 45, 5, 5, 0, "Exit");

                    axSigPlus1.ClearTablet();

                    // Back returns to page 1. The hotspots 0 and 1 set on the first screen are
                    // still registered.
                    screen = 1;
                }
            }
            else if (axSigPlus1.KeyPadQueryHotSpot(2) > 0) // "Clear" button clicked/tapped
            {
                axSigPlus1.ClearSigWindow(1);
                axSigPlus1.LCDRefresh(1, 10, 0, 53, 17);
                axSigPlus1.LCDRefresh(2, 0, 0, 240, 64);
                axSigPlus1.ClearTablet();
            }
            else if (axSigPlus1.KeyPadQueryHotSpot(3) > 0) // "OK" button clicked/tapped
            {
                axSigPlus1.ClearSigWindow(1);

                // Both terms strings are fed into the key before the signature is taken, which
                // binds the signature to the text the signer saw. data2 stays null if page 2 was
                // never shown.
                axSigPlus1.AutoKeyStart();

                axSigPlus1.AutoKeyData = data;

                axSigPlus1.AutoKeyData = data2;

                axSigPlus1.AutoKeyFinish();

                string result = axSigPlus1.SigString;

                // Reset to collect new data
                axSigPlus1.LCDRefresh(1, 210, 3, 14, 14);

                // Zero points means the signer pressed OK without signing. A prompt is shown and
                // the pad is reset for another try.
                if (axSigPlus1.NumberOfTabletPoints() > 0)
                {
                    MessageBox.Show("Thank you for signing.");

                    // Reset to collect new data
                    axSigPlus1.LCDCaptureMode = 1; // Don't return to screen saver
                    axSigPlus1.LCDRefresh(0, 0, 0, 240, 64);

                    axSigPlus1.TabletState = 0; // Release LCD pad from software control

                    // Close the application - remove it from memory
                    Application.Current.Shutdown();
                }
                else
                {
                    axSigPlus1.LCDRefresh(0, 0, 0, 240, 64);
                    axSigPlus1.LCDWriteBitmap(0, 2, 4, 20, 234, 21, please.ToInt32());
                    // The pause keeps the "please" bitmap on screen long enough to read before the
                    // signing area is restored. It blocks the UI thread while it waits.
                    System.Threading.Thread.Sleep(750);

                    // No data has been collected (perhaps they pressed "OK" too soon)

                    // Reset to collect new data
                    axSigPlus1.ClearTablet();
                    axSigPlus1.LCDRefresh(2, 0, 0, 240, 64);
                }
            }

            // Clear the data collected for the demo
            axSigPlus1.ClearSigWindow(1);

            // Start pen event handler
            axSigPlus1.SetEventEnableMask(0x03);
        }
    }
}
