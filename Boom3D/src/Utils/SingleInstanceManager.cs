using Microsoft.VisualBasic.ApplicationServices;

namespace Boom3D.Utils
{
    /// <summary>
    /// Runs one instance of the app. A later launch hands its arguments to the running App and
    /// ends.
    /// </summary>
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private App _app;

        public SingleInstanceManager()
        {
            IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs eventArgs)
        {
            _app = new App();
            _app.InitializeComponent();
            _app.Run();
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            _app.Activate(eventArgs);
        }
    }
}
