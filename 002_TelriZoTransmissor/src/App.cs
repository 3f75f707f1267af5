/*
 * Declares the WPF application class; its own constructor adds no startup logic.
 */
namespace TelriZo.Transmissor {
    using System.Windows;
    
    
    public partial class App : System.Windows.Application {
        
        public App() {
        }
    }
}
