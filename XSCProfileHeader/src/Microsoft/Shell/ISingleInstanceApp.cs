using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Windows.Interop;


namespace Microsoft.Shell
{
    /// <summary>
    /// Defines an interface for WPF applications that should
    /// be executed first time.
    /// </summary>
    public interface ISingleInstanceApp
    {
        /// <summary>
        /// The application should perform the desired
        /// command defined with the given arguments.
        /// </summary>
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
        
    
}
