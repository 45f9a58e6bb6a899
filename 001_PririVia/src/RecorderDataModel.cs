using Debugging;

namespace PririVia{
/// <summary>
/// "Wissensbasis" f체r den aktuellen Recorder
/// </summary>
public class RecorderDataModel
{
    /// <summary>
    /// Used as the log prefix for every message from this class.
    /// </summary>
    private static string TAG = "PririVia/RecorderDataModel";
    private LocalStorage localStorage;
    private bool _dataBaseReady;
    
    public RecorderDataModel()
	{
         // The tables exist only after LOAD_SETTINGS has fired, so DataBaseReady() stays false
         // until then.
         _SIGNALS.Instance.LOAD_SETTINGS += new Delegate_LOAD_SETTINGS(loadSettings);
	}
    /// <summary>
    /// liefert die Info zur브k, ob die Datenbank einsatzbereit ist
    /// </summary>
    public bool DataBaseReady()
    {
      return(_dataBaseReady);
    }
    /// <summary>
    /// Tabellen f체r Aufnahmen und Downloadliste anlegen, falls noch nicht vorhanden
    /// </summary>
    public void loadSettings(LocalStorage localStorage)
    {
        RalvavioDebug.Log(TAG + ": loadSettings()");
        // The storage handed in here is the one used for all later commands, so this must run
        // before any recordings access.
        this.localStorage = localStorage;
        
        // Workaround: Recordings-Datenbank beim n채chsten App-Start neu erstellen
        bool isSchemaUpdateRequired = false;
        // With the flag false, both DROP blocks are skipped and existing recordings survive a
        // restart; setting it true wipes both tables on every start.
        if (isSchemaUpdateRequired)
        {
            this.localStorage.iDbCommand.CommandText = "DROP TABLE recordings";
            this.localStorage.iDbCommand.ExecuteNonQuery();
        }        
        if (!localStorage.tableExists("recordings"))
        {           
          // recshowid is UNIQUE, so inserting the same recorded show twice fails instead of adding
          // a duplicate row.
          this.localStorage.iDbCommand.CommandText = "CREATE TABLE recordings (showId INTEGER, recshowid VARCHAR(255) UNIQUE, channelId INTEGER, startdate DATETIME, enddate DATETIME, title VARCHAR(255), subtitle VARCHAR(1024), content VARCHAR(4096), leadtime INTEGER, trailtime INTEGER, dlStatus INTEGER, existsOnServer INTEGER, position INTEGER, image BLOB)";
          this.localStorage.iDbCommand.ExecuteNonQuery();
        }
        
        // Workaround: Recordings-Downloadlist-Datenbank beim n채chsten App-Start neu erstellen
        if (isSchemaUpdateRequired)
        {
            this.localStorage.iDbCommand.CommandText = "DROP TABLE downloadlist";
            localStorage.iDbCommand.ExecuteNonQuery();               
        }          
        if (!localStorage.tableExists("downloadlist"))
        {           
          this.localStorage.iDbCommand.CommandText = "CREATE TABLE downloadlist (recshowid VARCHAR(255), startdate DATETIME)";
          this.localStorage.iDbCommand.ExecuteNonQuery(); 
        }        
        // Set only after both tables are checked; an exception from either CREATE leaves it false.
        this._dataBaseReady=true; 
    }
}}
