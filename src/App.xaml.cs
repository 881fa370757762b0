/*
 * Starts the WPF program: Main builds the App, sets Window1.xaml as the startup window, then runs
 * the message loop on an STA thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;

namespace sigPlus_wpfDemo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("Window1.xaml", System.UriKind.Relative);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.STAThreadAttribute()]
        public static void Main() {
            App app = new App();
            // Has to come before Run, so StartupUri is already set when the first window opens.
            app.InitializeComponent();
            app.Run();
        }
    }
}
