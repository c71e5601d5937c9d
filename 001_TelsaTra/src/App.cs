using System;
using System.Windows;

namespace TelsaTra
{
    /// <summary>The installer's start: the application object the pages reach through Application.Current, and its window.</summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run(new MainWindow());
        }
    }
}
