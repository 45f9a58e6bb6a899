/*
 * Wraps a Command as event data, fixed at construction and exposed read-only to event handlers.
 */
using System;

namespace EditorUserInterface.StandardUI
{
    public class CommandEventArgs: EventArgs
    {
        private Command _command;

        public CommandEventArgs( Command command )
        {
            _command = command;
        }

        public Command Command
        {
            get { return _command; }
        }
    }
}
