/*
 * Records whether a watchdog command is pending and at which execution level. SetCommand arms it,
 * and ResetCommand returns it to the inactive state with level -1, the same state the constructor
 * creates.
 */
namespace Watchdog.Controller.Command
{
    public class WatchdogCommand
    {
        /// <summary>
        /// -1 marks that no level is set.
        /// </summary>
        protected int _ExecutionLevel;
        protected bool _IsActive;

        public WatchdogCommand()
        {
            this._ExecutionLevel = -1;
            this._IsActive = false;
        }

        public int GetExecutionLevel()
        {
            return this._ExecutionLevel;
        }

        public bool GetIsActive()
        {
            return this._IsActive;
        }

        public void SetCommand(int executionLevel)
        {
            this._ExecutionLevel = executionLevel;
            this._IsActive = true;
        }

        public void ResetCommand()
        {
            this._ExecutionLevel = -1;
            this._IsActive = false;
        }
    }
}
