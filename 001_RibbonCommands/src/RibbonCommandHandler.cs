/*
 * Turns ribbon button clicks into AutoCAD commands: Execute reads the clicked button's
 * CommandParameter as a command string and queues it on the active document. CanExecute always
 * returns true, so the command is never disabled.
 */
namespace RibbonCommands
{
    using System;
    using System.Windows.Input;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.Windows;

    internal class RibbonCommandHandler : ICommand
    {
        private EventHandler canExecuteChanged;

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Lock-free add: if another thread replaced the delegate between the read and
                // CompareExchange, the loop retries with the newer value, so no subscriber is
                // lost.
                EventHandler current = canExecuteChanged;
                EventHandler eventHandler;
                do
                {
                    eventHandler = current;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler, value);
                    current = System.Threading.Interlocked.CompareExchange(ref canExecuteChanged, value2, eventHandler);
                } while (current != eventHandler);
            }
            remove
            {
                EventHandler current = canExecuteChanged;
                EventHandler eventHandler;
                do
                {
                    eventHandler = current;
                    var value2 = (EventHandler)Delegate.Remove(eventHandler, value);
                    current = System.Threading.Interlocked.CompareExchange(ref canExecuteChanged, value2, eventHandler);
                } while (current != eventHandler);
            }
        }

        public bool CanExecute(object o)
        {
            return true;
        }

        public void Execute(object o)
        {
            // Any parameter that is not a RibbonButton is ignored without effect.
            var ribbonButton = o as RibbonButton;
            if (ribbonButton != null)
            {
                var ribbonButtonArgs = ribbonButton;
                // A non-string CommandParameter makes this cast throw; the string is queued with
                // activation and echo on.
                Application.DocumentManager.MdiActiveDocument.SendStringToExecute(
                    (string)ribbonButtonArgs.CommandParameter, true, false, true);
            }
        }
    }
}
