/*
 * Extracts zip archives from an inbox directory into an outbox directory with the Ionic.Zip
 * library and records what was extracted. UnzipFile and CheckZipFile both add ".zip" when it is
 * missing, resolve the name against the inbox and remember the archive's FileInfo. UnzipFile then
 * rebuilds the shared content list and skips any entry whose resolved path would leave the outbox.
 * Each operation has a Begin/End pair that runs it through a delegate's asynchronous call, keeping
 * the delegate in a field that the matching End reads back. The content list is locked while it is
 * cleared, filled or copied, so GetZipFileList can run while an unzip works in the background.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ionic.Zip;
using UnityEngine;

public class ZipFileHandler {

	#region delegates

	private delegate void UnzipFileDelegate( string zipFilename );
	private delegate bool CheckZipFileDelegate( string zipFilename );
	private delegate void ZipFileDelegate( string filename );
	private delegate void ZipDirectoryDelegate( string direcotryName );
	private delegate void ZipFileListDelegate( string[] fileList, string zipFilename );
	private delegate void ZipDirectoryListDelegate( string[] direcotryNames, string zipFilename );
	#endregion delegates
	#region public members

	/// <summary>
	/// Filled by UnzipFile in extraction order; the list object itself is the lock used by every
	/// method that touches it.
	/// </summary>
	public List<FileSystemInfo> _archiveContentList { get; private set; }
	/// <summary>
	/// Set by both UnzipFile and CheckZipFile before the archive is opened, so it names the archive
	/// even if the file is missing or unreadable.
	/// </summary>
	public FileInfo _archiveFileInfo { get; private set; }

	#endregion public members
	#region private members

	private string _inboxDirectory = string.Empty;
	private string _outboxDirectory = string.Empty;

	private UnzipFileDelegate _unzipFileDelegate;
	private CheckZipFileDelegate _checkZipFileDelegate;
	private ZipFileDelegate _zipFileDelegate;
	private ZipDirectoryDelegate _zipDirectoryDelegate;
	private ZipFileListDelegate _zipFileListDelegate;
	private ZipDirectoryListDelegate _zipDirectoryListDelegate;

	#endregion private members
	#region constructor

	public ZipFileHandler( string inboxDirectory, string outboxDirectory ) {
		// Both directories are normalised to the platform separator here, and again in each
		// setter.
		this._inboxDirectory = FileHandler.ConvertPath( inboxDirectory );
		this._outboxDirectory = FileHandler.ConvertPath( outboxDirectory );
		this._archiveContentList = new List<FileSystemInfo>();
	}

	#endregion constructor
	#region public methods

	public void SetOutboxDirectory( string outboxDirectory ) {
		this._outboxDirectory = FileHandler.ConvertPath( outboxDirectory );
	}

	public void SetInboxDirectory( string inboxDirectory ) {
		this._inboxDirectory = FileHandler.ConvertPath( inboxDirectory );
	}

	public void UnzipFile( string zipFilename ) {
		zipFilename = CheckZipFileName( zipFilename );
		string fullFilename = Path.Combine( this._inboxDirectory, zipFilename );
		this._archiveFileInfo = new FileInfo( fullFilename );
		try {
			// When the archive does not exist, nothing is logged and the previous content list is
			// kept.
			if( File.Exists( fullFilename ) == true ) {
				lock( this._archiveContentList ) {
					// The list is cleared before reading, so a failure part-way through leaves
					// only the entries extracted so far.
					this._archiveContentList.Clear();
				}
				using( Ionic.Zip.ZipFile archive = Ionic.Zip.ZipFile.Read( fullFilename ) ) {
					foreach( ZipEntry entry in archive ) {
						try {
							// Entries that resolve outside the outbox, such as "../config.xml",
							// are logged and skipped without stopping the loop.
							if( IsEntryInsideOutbox( entry.FileName ) == false ) {
								string text = "Zipfile entry points outside the target directory: " + entry.FileName;
								LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, text );
								continue;
							}
							LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Info, "extracting... " + entry.FileName );
							// Extracts under the outbox using the entry's relative path, replacing
							// existing files silently.
							entry.Extract( this._outboxDirectory, ExtractExistingFileAction.OverwriteSilently );
							AddArchiveContentListEntry( entry );
						} catch( BadReadException ex ) {
							Debug.Log( ex.Message );
							string text = "Couln't read zipfile entry: " + entry.FileName;
							LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, text );
						} catch( BadCrcException ex ) {
							Debug.Log( ex.Message );
							string text = "CRC error in Zipfile entry: " + entry.FileName;
							LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, text );
						}
					}
				}
			}
		} catch( Exception ex ) {
			LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, ex.Message + "//" + ex.StackTrace );
		}
	}

	public IAsyncResult BeginUnzipFile( string zipFilename, AsyncCallback callback, object state ) {
		this._unzipFileDelegate = new UnzipFileDelegate( this.UnzipFile );
		return this._unzipFileDelegate.BeginInvoke( zipFilename, callback, state );
	}

	public void EndUnzipFile( IAsyncResult asyncResult ) {
		this._unzipFileDelegate.EndInvoke( asyncResult );
	}

	public void ZipFile( string filename ) {
		Ionic.Zip.ZipFile zipFile = new Ionic.Zip.ZipFile();
		zipFile.AddFile( filename );
		// Saves the archive next to the source with ".zip" appended, so "log.txt" becomes
		// "log.txt.zip"; inbox and outbox are not used.
		zipFile.Save( filename + ".zip" );
	}

	public IAsyncResult BeginZipFile( string filename, AsyncCallback callback, object state ) {
		this._zipFileDelegate = new ZipFileDelegate( this.ZipFile );
		return this._zipFileDelegate.BeginInvoke( filename, callback, state );
	}

	public void EndZipFile( IAsyncResult asyncResult ) {
		this._zipFileDelegate.EndInvoke( asyncResult );
	}

	public void ZipFileList( string[] filenames, string zipFilename ){
	}

	public IAsyncResult BeginZipFileList( string[] filenames, string zipFilename, AsyncCallback callback, object state ){
		this._zipFileListDelegate = new ZipFileListDelegate( this.ZipFileList );
		return this._zipFileListDelegate.BeginInvoke( filenames, zipFilename, callback, state );
	}

	public void EndZipFileList( IAsyncResult asyncResult ){
		this._zipFileListDelegate.EndInvoke( asyncResult );
	}

	public void ZipDirectory( string directoryName ){
	}

	public IAsyncResult BeginZipDirectory( string direcotryName, AsyncCallback callback, object state ){
		this._zipDirectoryDelegate = new ZipDirectoryDelegate( this.ZipDirectory );
		return this._zipDirectoryDelegate.BeginInvoke( direcotryName, callback, state );
	}

	public void EndZipDirectory( IAsyncResult asyncResult ){
		this._zipDirectoryDelegate.EndInvoke( asyncResult );
	}

	public void ZipDirectoryList( string[] directoryNames, string zipFilename ){
	}

	public IAsyncResult BeginZipDirectoryList( string[] directoryNames, string zipFilename, AsyncCallback callback, object state ){
		this._zipDirectoryListDelegate = new ZipDirectoryListDelegate( this.ZipDirectoryList );
		return this._zipDirectoryListDelegate.BeginInvoke( directoryNames, zipFilename, callback, state );
	}

	public void EndZipDirectoryList( IAsyncResult asyncResult ){
		this._zipDirectoryListDelegate.EndInvoke( asyncResult );
	}

	/// <summary>
	/// returns a copy of the filelist
	/// </summary>
	public List<FileSystemInfo> GetZipFileList() {
		// The returned list is new, so callers may change it without affecting the handler,
		// although the FileSystemInfo objects in it are shared.
		var sortedList = new List<FileSystemInfo>();
		// The copy is taken under the same lock on the list that UnzipFile holds while changing it.
		lock( this._archiveContentList ) {
			foreach( var entry in this._archiveContentList ) {
				sortedList.Add( entry );
			}
		}

		return sortedList;
	}

	public FileInfo GetZifileInfo() {
		return this._archiveFileInfo;
	}

	#endregion public methods
	#region private methods

	private void AddArchiveContentListEntry( ZipEntry entry ) {
		FileSystemInfo info = null;
		if (entry.IsDirectory){
			// Built from the entry name as stored in the archive, not from the path it was
			// extracted to.
			DirectoryInfo directoryInfo = new DirectoryInfo(entry.FileName);
			info = directoryInfo;
		}else {
			FileInfo fileInfo = new FileInfo(entry.FileName);
			info = fileInfo;
		}

		if( info != null ) {
			lock( this._archiveContentList ) {
				this._archiveContentList.Add( info );
			}
		}
	}

	private bool IsEntryInsideOutbox( string entryName ) {
		try {
			string separator = Path.DirectorySeparatorChar.ToString();
			// An empty outbox stands for the current working directory, and the trailing separator
			// keeps a sibling such as "/data/outbox2" from passing as inside "/data/outbox".
			string baseDirectory = Path.GetFullPath( string.IsNullOrEmpty( this._outboxDirectory ) ? "." : this._outboxDirectory );
			if( baseDirectory.EndsWith( separator ) == false ) {
				baseDirectory += separator;
			}
			// GetFullPath resolves ".." segments: with outbox "/data/out/", entry "a/../b.txt"
			// gives "/data/out/b.txt" (inside), while "../b.txt" gives "/data/b.txt" (outside). A
			// rooted entry name replaces the base in Path.Combine and so fails the prefix test.
			string targetPath = Path.GetFullPath( Path.Combine( baseDirectory, FileHandler.ConvertPath( entryName ) ) );
			// The second test accepts an entry that resolves to the outbox itself without its
			// trailing separator.
			return targetPath.StartsWith( baseDirectory, StringComparison.Ordinal )
				|| ( targetPath + separator ).Equals( baseDirectory, StringComparison.Ordinal );
		} catch( Exception ) {
			// Any path error counts as outside, so the entry is skipped.
			return false;
		}
	}

	private string CheckZipFileName( string zipFileName ) {
		// The check is case-sensitive: "data" becomes "data.zip", while "data.ZIP" becomes
		// "data.ZIP.zip".
		if( zipFileName.EndsWith( ".zip" ) == true ) {
			return zipFileName;
		} else {
			return (zipFileName + ".zip");
		}
	}

	public bool CheckZipFile( string zipFileName ) {
		bool returnValue = false;
		zipFileName = CheckZipFileName( zipFileName );
		string fullFilename = Path.Combine( this._inboxDirectory, zipFileName );
		this._archiveFileInfo = new FileInfo( fullFilename );

		// Extracting into Stream.Null reads and checks every entry without writing anything to
		// disk.
		Stream nullStream = Stream.Null;
		using( Ionic.Zip.ZipFile archive = Ionic.Zip.ZipFile.Read( fullFilename ) ) {
			// Returns true only when at least one entry was read and none failed, so an empty
			// archive gives false and the first bad entry stops the check. Errors from
			// ZipFile.Read, such as a missing file, are not caught and reach the caller or
			// EndCheckZipFile.
			foreach( ZipEntry entry in archive ) {
				try {
					entry.Extract( nullStream );
					returnValue = true;
				} catch( BadReadException ex ) {
					Debug.Log( ex.Message );
					string text = "Couln't read zipfile entry: " + entry.FileName;
					LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, text );
					returnValue = false;
					break;
				} catch( BadCrcException ex ) {
					Debug.Log( ex.Message );
					string text = "CRC error in Zipfile entry: " + entry.FileName;
					LoggingHandler.AddLogEntry( LoggingEntry.EntryType.Error, text );
					returnValue = false;
					break;
				}
			}
		}
		return returnValue;
	}

	public IAsyncResult BeginCheckZipFile( string zipFileName, AsyncCallback callback, object state ) {
		this._checkZipFileDelegate = new CheckZipFileDelegate( this.CheckZipFile );
		return this._checkZipFileDelegate.BeginInvoke( zipFileName, callback, state );
	}

	public bool EndCheckZipFile( IAsyncResult asyncResult ) {
		// Returns CheckZipFile's result and rethrows any exception it raised on the background
		// call.
		return this._checkZipFileDelegate.EndInvoke( asyncResult );
	}

	#endregion private methods
}
