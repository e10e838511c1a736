// Stand-in for the engineering host program: it loads the page in a window over a network file.
using System;
using System.IO;
using System.Windows;

using CFEthNetworkUiWpf;
using CFEthNetworkUiWpfDataModel;

namespace NetworkHost
{
    static class Program
    {
        /// <summary>
        /// Shows the page over the network file given as argument, else network.xml beside the
        /// program.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "network.xml");
            CNetRoot.SetHost(new NetworkFile(path));

            Application application = new Application();
            MainWindow page = new MainWindow();
            Window window = new Window();
            window.Title = page.Title;
            window.Content = page;
            page.Initialize();
            application.Run(window);
            page.Release();
        }
    }
}
