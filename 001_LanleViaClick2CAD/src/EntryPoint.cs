namespace LanleVia.Click2CAD {
    /// <summary>
    /// Interaction logic for EntryPoint
    /// </summary>
    public class EntryPoint
    {

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main() {

            if (!SingleInstance.CanStart) {
                SingleInstance.ShowFirstInstance();
                return;
            }

            var app = new App();
            app.InitializeComponent();
            app.Run();

        }
    }
}
