/*
 * Progress sink that writes to standard output, prefixing progress with "... ", errors with
 * "error: " and warnings with "warning: ". HideProgress does nothing, because a printed line stays
 * where it is.
 */
using System;

using PlasticGui;

namespace PlasticGuiExample
{
    class ConsoleProgressControls : IProgressControls
    {
        public void ShowProgress(string message) { Console.WriteLine("... " + message); }
        public void HideProgress() { }
        public void ShowNotification(string message) { Console.WriteLine(message); }
        public void ShowError(string message) { Console.WriteLine("error: " + message); }
        public void ShowWarning(string message) { Console.WriteLine("warning: " + message); }
        public void ShowSuccess(string message) { Console.WriteLine(message); }
    }
}
