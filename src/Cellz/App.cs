using System.Windows;

namespace Cellz
{
    /// <summary>The application that the host creates: on Startup it shows the sheet's view.</summary>
    public class App : Application
    {
        public App()
        {
            this.Startup += this.start;
        }

        private void start(object sender, StartupEventArgs e)
        {
            this.RootVisual = new View();
        }
    }
}
