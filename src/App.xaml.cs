/*
 * Starts the WPF application. Main creates the App, then InitializeComponent sets StartupUri to
 * the relative "MainWindow.xaml" so that WPF opens that window at startup, and Run starts the
 * message loop on the single-threaded apartment thread that Main is marked with.
 */
namespace SimpleComputation.WpfDemo {
    
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class App : global::System.Windows.Application {
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            
            #line 5 "..\..\App.xaml"
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.STAThreadAttribute()]
        public static void Main() {
            SimpleComputation.WpfDemo.App app = new SimpleComputation.WpfDemo.App();
            // This must come before Run, because StartupUri is read when the application starts
            // up.
            app.InitializeComponent();
            // Blocks until the application shuts down.
            app.Run();
        }
    }
}
