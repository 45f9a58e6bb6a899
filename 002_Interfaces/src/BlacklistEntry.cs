/*
 * Stores as id the text after the first '=' of the entry's first ';'-separated field.
 */
using System;

public struct BlacklistEntry
{
	public string id;

	public BlacklistEntry (string node)
	{
		string[] pChildren = node.Split (';');
		id = pChildren [0].Substring (pChildren [0].IndexOf ("=") + 1);
	}
}
