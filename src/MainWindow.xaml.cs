/*
 * Code-behind for the main window. The constructor calls InitializeComponent, which loads the
 * window's markup through Application.LoadComponent from the relative resource URI for
 * mainwindow.xaml. The _contentLoaded flag turns any repeat call into a no-op. Connect only sets
 * that flag and wires no named elements.
 */
using System;

namespace SimpleComputation.WpfDemo {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class MainWindow : global::System.Windows.Window, global::System.Windows.Markup.IComponentConnector {

        private bool _contentLoaded;

        public MainWindow()
        {
            InitializeComponent();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/SimpleComputation.WpfDemo;component/mainwindow.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\MainWindow.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}
