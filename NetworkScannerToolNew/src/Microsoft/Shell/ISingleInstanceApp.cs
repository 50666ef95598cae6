/*
 * Declares one method through which an app receives argument lists and reports success.
 */
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Shell
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
