/*
 * Builds the relative path-and-query strings for the update service commands. Each string starts
 * with a slash and carries the player ID, which is read once from configuration when the object is
 * constructed. The public getters only delegate to the private builders. Two of the commands also
 * need a start date, which GenerateDateTimeString reads from the stored last-update date.
 */
using UnityEngine;

namespace Watchdog.Interfaces.LifeRay
{
    public class Commands
    {
        #region Fields

        private string _checkForUpdateCommand;
        private string _getAssignedChannelCommand;
        private string _downloadFullChannelPackage;
        private string _downloadIncrementalChangesPackage;

        private string _playerID;
        private readonly string _seperator = "/";
        private readonly string _playerIDTag = "playerId=";
        private readonly string _startDateTag = "startDate=";

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// The ID is read only here, so an existing instance never sees later configuration
        /// changes. The value goes into every command string as it is.
        /// </summary>
        public Commands()
        {
            _playerID = ConfigManager.Instance.GetString("playerID");
        }

        #endregion

        #region PUBLIC METHODS

        public string CheckForUpdateCommand(string dateString)
        {
            return GenerateCheckForUpdateCommand(dateString);
        }

        public string GetAssignedChannelCommand()
        {
            return GenerateGetAssignedChanngelCommand();
        }

        public string GetDownloadFullChannelPackageCommand()
        {
            return GenerateDownloadFullChannelPackage();
        }

        public string GetDownloadIncrementalPackageCommand(string dateString)
        {
            return GenerateDownloadIncrementalChangesPackage(dateString);
        }

        #endregion

        #region Private Methods

        private string GenerateCheckForUpdateCommand(string dateString)
        {
            // With player ID "P1" and date "2013-04-19T11:36:26", this gives
            // "/checkForUpdate?playerId=P1&startDate=2013-04-19T11:36:26".
            return _seperator + "checkForUpdate" + "?" + _playerIDTag + _playerID + "&" + _startDateTag + dateString;
        }

        private string GenerateGetAssignedChanngelCommand()
        {
            return _seperator + "getAssignedChannel" + "?" + _playerIDTag + _playerID;
        }

        private string GenerateDownloadFullChannelPackage()
        {
            // Only the player ID is sent here. The incremental builder below uses the same path
            // with "incremental" in place of "full" and adds a startDate parameter.
            return  _seperator + "download" + _seperator + "channel" + _seperator + "full" + "?" + _playerIDTag + _playerID;
        }

        private string GenerateDownloadIncrementalChangesPackage(string dateString)
        {
            return  _seperator + "download" + _seperator + "channel" + _seperator + "incremental" + "?" + _playerIDTag + _playerID + "&" + _startDateTag + dateString;
        }

        /// <summary>
        /// Generates date time sting which comes formated for LifeRay-Service.
        /// If no last update has been performed, a zero date string will be returned.
        /// </summary>
        /// <returns>Date time string in format '2013-04-19T11:36:26'.</returns>
        public string GenerateDateTimeString()
        {
            string dateTimeString = string.Empty;

            // This method only reads a stored date and never advances it.
            if (PlayerPrefs.HasKey("lastUpdateDate"))
            {
                dateTimeString = PlayerPrefs.GetString("lastUpdateDate");
            }
            else
            {
                // Writing the zero date on the first call makes every later call take the
                // stored-value branch.
                dateTimeString = "0000-00-00T00:00:00";
                PlayerPrefs.SetString("lastUpdateDate", dateTimeString);
            }
            return dateTimeString;
        }

        #endregion
    }
}
