/*
 * Wraps System.IO directory and file operations and reports most problems through LoggingHandler
 * instead of throwing. CopyDirectory walks a source tree recursively, copying files level by level
 * and logging each failure while it carries on. BeginCopyDirectory and EndCopyDirectory run that
 * same copy through a delegate's asynchronous call and share one delegate field, so each End call
 * must match the latest Begin. The static helpers normalise separators with ConvertPath and
 * compare two directory trees by names and file sizes through a chain of private comparers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;

public class FileHandler
{
	#region delegates

	/// <summary>
	/// Has the same signature as CopyDirectory so that it can be run asynchronously through
	/// BeginInvoke.
	/// </summary>
	private delegate void CopyDirectoryDelegate( string sourceDirectory, string targetDirectory, bool copySubDirectorys, bool overwrite );

	#endregion delegates
	#region private members

	/// <summary>
	/// Set by BeginCopyDirectory and read by EndCopyDirectory; a second Begin call replaces it
	/// before the first operation is ended.
	/// </summary>
	private CopyDirectoryDelegate _copyDirectoryDelegate;

	#endregion private members
	#region constructor

	public FileHandler(  )
	{

	}

	#endregion constructor
	#region public methods

	public void CopyDirectory( string sourceDirectoryPath, string targetDirectoryPath, bool copySubDirectorys, bool overwrite )
	{
		// Sets the priority of whichever thread runs the copy: the caller's thread, or the pool
		// thread used by BeginCopyDirectory.
		Thread.CurrentThread.Priority = Watchdog.Guard.WatchdogThreadPriority;
		DirectoryInfo sourceDirectory = new DirectoryInfo( sourceDirectoryPath );

		// A missing source only logs an error and returns, so no target directory is created.
		if( sourceDirectory.Exists == false ){
			string text = "Source directory does not exist or could not be found: "
							+ sourceDirectoryPath;
			LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, text );
			return;
		}

		// Subdirectories are listed before the target may be created, so a target newly created
		// inside the source at this level is not in the list.
		DirectoryInfo[] sourceSubDirectorys = sourceDirectory.GetDirectories();

		if( Directory.Exists( targetDirectoryPath ) == false ){
			string text = "Target directory does not exist or could not be found and was created: "
							+ targetDirectoryPath;
			LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Info, text );
			Directory.CreateDirectory( targetDirectoryPath );
		}

		FileInfo[] sourceFiles = sourceDirectory.GetFiles();
		// copy files in source directory and ignore errors
		for( int i=0; i<sourceFiles.Length; i++){
			try{
				string fullFilename = Path.Combine( targetDirectoryPath, sourceFiles[i].Name );
				// With overwrite false, an existing target file makes CopyTo throw; the catch logs
				// it and the loop moves on to the next file.
				sourceFiles[i].CopyTo( fullFilename, overwrite );
			} catch( Exception ex ){
				// ignore exceptions, just log
				LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, ex.Message );
			}
		}
		// Each recursive call creates its own missing target subdirectory and passes on the same
		// flags, so the whole tree is copied; a failing subtree is logged and the remaining
		// siblings are still copied.
		if( copySubDirectorys ){
			// copy subdirectorys recursive and ignore errors
			for( int i=0; i<sourceSubDirectorys.Length; i++ ){
				try{
					string subDirectoryCombined = Path.Combine( targetDirectoryPath, sourceSubDirectorys[i].Name );
					CopyDirectory( sourceSubDirectorys[i].FullName, subDirectoryCombined, copySubDirectorys, overwrite );
				} catch( Exception ex ){
					LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, ex.Message );
				}
			}
		}
	}

	public void CopyDirectoryInto( string sourceDirectoryPath, string targetDirectoryPath, bool copySubDirectorys, bool overwrite ){
	}

	public IAsyncResult BeginCopyDirectory( string sourceDir, string targetDir, bool copySubDirs,
		bool overwrite, AsyncCallback callback, object state )
	{
		// Paths are converted here before the copy starts; the synchronous CopyDirectory does not
		// convert them.
		sourceDir = ConvertPath( sourceDir );
		targetDir = ConvertPath( targetDir );
		this._copyDirectoryDelegate = new CopyDirectoryDelegate( this.CopyDirectory );
		return this._copyDirectoryDelegate.BeginInvoke( sourceDir, targetDir, copySubDirs,
			overwrite, callback, state );
	}

	public void EndCopyDirectory( IAsyncResult asyncResult ) {
		// Waits for the background copy and rethrows anything that escaped it; most copy errors
		// are already caught and logged inside CopyDirectory.
		this._copyDirectoryDelegate.EndInvoke( asyncResult );
	}

	public void MoveDirectory( string sourceDirectory, string targetDirectory ) {
		// A missing source is only logged, while a failed Directory.Move is logged with its full
		// text and passed on to the caller.
		if( !Directory.Exists( sourceDirectory ) )
		{
			string text = "Couldn't find source directory: " + sourceDirectory;
			LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, text );
		} else
		{
			try{
				Directory.Move( sourceDirectory, targetDirectory );
			} catch( Exception ex ){
				LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, ex.ToString() );
				throw ex;
			}
		}
	}

	public void DeleteDirectory( string directoryName, bool recursive ){
		DirectoryInfo targetDirectory = new DirectoryInfo( directoryName );

		if( targetDirectory.Exists == true )
		{
			bool success = false;
			try{
				// An IOException, such as a non-empty directory when recursive is false, is logged
				// and swallowed; any other exception is logged and rethrown. Success is logged as
				// a Warning with the full path.
				targetDirectory.Delete( recursive );
				string text = "Directory successfully deleted: " + targetDirectory.FullName;
				LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Warning, text );
				success = true;
			} catch( IOException ex ){
				// this exception is meant to be handled internally!
				LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, ex.Message );
			} catch( Exception ex ){
				LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, ex.Message );
				throw ex;
			}
		}
		else
		{
			// A missing directory is not treated as an error: it logs a Warning and returns.
			string text = "Directory not found: " + targetDirectory.FullName;
			LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Warning, text );
		}
	}

	public void CreateDirectory( string directoryName )
	{
		try{
			// Directory.CreateDirectory also succeeds when the directory already exists, so
			// "Directory created" is logged in that case too; failures are logged and swallowed.
			DirectoryInfo directory = Directory.CreateDirectory( directoryName );
			string text = "Directory created: " + directoryName;
			LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Info, text );
		} catch( Exception ex ){
			LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, ex.ToString() );
		}
	}

	public void DeleteFile( string directoryPath, string filename )
	{
		// The path is combined first and then converted, so either part may use either separator;
		// a missing file is ignored, but a failing delete throws to the caller.
		string fullFilename = Path.Combine( directoryPath, filename );
		fullFilename = ConvertPath( fullFilename );
		if( File.Exists( fullFilename ) == true )
		{
			File.Delete( fullFilename );
		}
	}

	public string SearchDirectory( string directoryName, string startDirectory )
	{
		string returnValue = string.Empty;
		DirectoryInfo directoryInfo = new DirectoryInfo( startDirectory );

		// Looks only at the immediate children of startDirectory and matches names exactly, case
		// included, returning the first match's full path or an empty string; an unreadable start
		// directory throws here, outside the try.
		DirectoryInfo[] directoryInfoArray = directoryInfo.GetDirectories();
		for( int i=0; i<directoryInfoArray.Length; i++){
			try
			{
				if( directoryName.Equals( directoryInfoArray[i].Name ) )
				{
					returnValue =  directoryInfoArray[i].FullName;
					break;
				}
			} catch( Exception ex ){
				LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, ex.Message );
			}
		}
		return returnValue;
	}

	public List<string> SearchFile( string fileName, string directory, bool searchInSubDirs )
	{
		directory = ConvertPath( directory );
		List<string> foundFiles = new List<string>();
		DirectoryInfo directoryInfo = new DirectoryInfo( directory );
		FileInfo[] fileInfo = new FileInfo[1];
		if( searchInSubDirs == true )
		{
			// fileName acts as a search pattern, so wildcards such as "*.xml" can match many
			// files; the list holds full paths and is empty when nothing matches.
			fileInfo = directoryInfo.GetFiles( fileName, SearchOption.AllDirectories );
		} else
		{
			fileInfo = directoryInfo.GetFiles( fileName, SearchOption.TopDirectoryOnly );
		}

		for( int i=0; i<fileInfo.Length; i++)
		{
			foundFiles.Add( fileInfo[i].FullName );
		}
		return foundFiles;
	}

	public static string ConvertPath( string path )
	{
		// check used os and convert path accordingly
		char separator = Path.DirectorySeparatorChar;
		// Only the foreign separator is replaced: on Windows "data/media/a.png" becomes
		// "data\media\a.png", and on Unix-like systems "data\media\a.png" becomes
		// "data/media/a.png".
		switch( separator.ToString() )
		{
		case @"\":
			path = path.Replace( "/", separator.ToString() );
			break;
		case "/":
			path = path.Replace( @"\", separator.ToString() );
			break;
		}

		return path;
	}

	public static bool CheckFileExists( string completeFilename )
	{
		bool returnValue = false;
		if( File.Exists( completeFilename ) == true )
		{
			returnValue = true;
		}
		return returnValue;
	}

	public static bool CheckDirectoryExists( string completeDirectoryName )
	{
		bool returnValue = false;
		if( Directory.Exists( completeDirectoryName ) == true )
		{
			returnValue = true;
		}
		return returnValue;
	}

	public static string CombinePaths( string path1, string path2 )
	{
		return Path.Combine( path1, path2 );
	}

	/// <summary>
	/// Two trees count as equal when, at each level, files match by name and length and
	/// subdirectories match by name, paired by index in the order GetFiles and GetDirectories
	/// return them; contents are never read. For example, a.txt of 10 bytes against a.txt of 11
	/// bytes gives false.
	/// </summary>
	public static bool CompareDirectorysEqual( string directory1, string directory2, bool recursive )
	{
		bool returnValue = false;

		DirectoryInfo directoryInfo1 = new DirectoryInfo( ConvertPath( directory1 ) );
		DirectoryInfo directoryInfo2 = new DirectoryInfo( ConvertPath( directory2 ) );

		DirectoryInfo[] directoryInfo1DirectoryArray = directoryInfo1.GetDirectories();
		FileInfo[] directoryInfo1FileArray = directoryInfo1.GetFiles();

		DirectoryInfo[] directoryInfo2DirectoryArray = directoryInfo2.GetDirectories();
		FileInfo[] directoryInfo2FileArray = directoryInfo2.GetFiles();

		// compare the filelists
		returnValue = CompareFileLists( directoryInfo1FileArray, directoryInfo2FileArray );
		if( returnValue == false ) return returnValue;

		// compare the directorylists
		returnValue = CompareDirectoryLists( directoryInfo1DirectoryArray, directoryInfo2DirectoryArray );
		if( returnValue == false ) return returnValue;

		// Recursion happens only after CompareDirectoryLists found equal lengths, so indexing the
		// second array with i stays in range.
		if( recursive == true )
		{
			// walk the subdirectorys
			for( int i = 0; i < directoryInfo1DirectoryArray.Length; i++ )
			{
				returnValue = CompareDirectorysEqual( directoryInfo1DirectoryArray[i].FullName, directoryInfo2DirectoryArray[i].FullName, true );
				if( returnValue == false ) return returnValue;
			}
		}

		return returnValue;
	}

	private static bool CompareDirectoryLists( DirectoryInfo[] directoryList1, DirectoryInfo[] directoryList2 )
	{
		bool returnValue = false;
		// Two empty lists are equal, and lists of different lengths stay false; equal non-empty
		// lists are true only if every pair passes, with the loop stopping at the first mismatch.
		if( directoryList1.Length == 0 && directoryList2.Length == 0 )
		{
			returnValue = true;
		} else if( directoryList1.Length == directoryList2.Length )
		{
			for(int i = 0, len = directoryList1.Length; i < len; i++ )
			{
				returnValue = CompareDirectorys( directoryList1[i], directoryList2[i] );
				if( returnValue == false ) break;
			}
		}
		return returnValue;
	}

	private static bool CompareDirectorys( DirectoryInfo directory1, DirectoryInfo directory2 )
	{
		bool returnValue = false;
		if( directory1.Name == directory2.Name )
		{
			returnValue = true;
		}
		return returnValue;
	}

	private static bool CompareFileLists( FileInfo[] fileList1, FileInfo[] fileList2 )
	{
		bool returnValue = false;
		if( fileList1.Length == 0 && fileList2.Length == 0 )
		{
			returnValue = true;
		}else if( fileList1.Length == fileList2.Length )
		{
			for(int i = 0, len = fileList1.Length; i < len; i++ )
			{
				returnValue = CompareFiles( fileList1[i], fileList2[i] );
				if( returnValue == false ) break;
			}
		}
		return returnValue;
	}

	private static bool CompareFiles( FileInfo file1, FileInfo file2 )
	{
		bool returnValue = false;
		// The name comparison is ordinal and case-sensitive; modification times and contents are
		// not checked.
		if( file1.Name == file2.Name && file1.Length == file2.Length )
		{
			returnValue = true;
		}
		return returnValue;
	}

	#endregion public methods

}
