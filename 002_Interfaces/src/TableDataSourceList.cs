/*
 * Presents the backend's source records as table rows. UpdateData copies the source dictionary's
 * values into an array, in enumeration order, and clears the backend's dirty flag. IsDirty reports
 * that flag so a caller knows when to refresh. GetText and GetImage then read the sourcename and
 * image fields of a row by index.
 */
using UnityEngine;
using System.Collections.Generic;
using EvveRo.Database;
using System;

public class TableDataSourceList : ITableDataInterface {
	private WellaRaSource.SourceInfo[] _sources;
	public TableDataSourceList () {
	}

	public void Initialize ( Module module = null ) {
	}

	public void UpdateData() {
		Dictionary<string, WellaRaSource.SourceInfo> sources = WellaRaBackend.GetInstance.Source.GetSource();
		_sources = new WellaRaSource.SourceInfo[sources.Count];
		sources.Values.CopyTo(_sources, 0);
		WellaRaBackend.GetInstance.Source.SourceDirty = false;
	}

	public bool IsDirty() {
		return WellaRaBackend.GetInstance.Source.SourceDirty;
	}

	public string GetText(string fieldId, int listIndex) {
		string result = string.Empty;
		// An index at or past the snapshot length, or an unknown field id, yields an empty string.
		if(listIndex >= _sources.Length) {
			return result;
		}
		WellaRaSource.SourceInfo source = _sources[listIndex];
		switch(fieldId)
		{
		case "sourcename":
			result = source.sourcename;
			break;
		}
		return result;
	}

	/// <summary>
	/// The switch has no cases, so the result is 0 for every field id and every index the snapshot
	/// holds.
	/// </summary>
	public int GetInt(string fieldId, int listIndex = 0) {
		int result = 0;

		if(listIndex >= _sources.Length) {
			return result;
		}
		WellaRaSource.SourceInfo source = _sources[listIndex];
		switch(fieldId)
		{
		}
		return result;
	}

	public Texture2D GetImage(string fieldId, int listIndex)
	{
		Texture2D result = null;
		if(listIndex >= _sources.Length) {
			return result;
		}
		switch(fieldId)
		{
		case "image":
			result = _sources[listIndex].texture;
			break;
		}
		return result;
	}

	public int GetCount() {
		return WellaRaBackend.GetInstance.Source.GetNumberOfRecords ();
	}
}
