using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Base for one loaded media source shared by several receivers; the data is unloaded when the last
/// receiver is removed.
/// </summary>
public class LoadedData
{
    // ## properties
    public bool Loaded { get; set; }
    protected bool UnLoaded { get; set; }
    public bool Error { get; set; }
    public string SourceFile { get; set; }
    public MediaNotFoundException MediaNotFoundException { get; set; }

    // ## protected fields
    protected List<object> ReceivingObjects;
	
	/// <summary>
	/// Initializes the specified source.
	/// </summary>     
	/// <param name='source'>
	/// Source.
	/// </param>
    public virtual void Init(string source)
    {
        SourceFile = source;
    }

    /// <summary>
    /// The list is created on first use, and the same object can be added more than once.
    /// </summary>
    public virtual void AddReceivingObject(object obj)
    {
        if (ReceivingObjects == null)
            ReceivingObjects = new List<object>();
        ReceivingObjects.Add(obj);
    }

    public virtual void Load()
    {

    }

    public virtual void LoadFull()
    {
    }

    public virtual bool IsLoadingFinished()
    {
        return Loaded;
    }

    public virtual object GetData()
    {
        return null;
    }

	/// <summary>
	/// Removes and Unloads the receiver.
	/// </summary>
	/// <remarks>
	/// Returns <c>true</c> if was the last receiver and <see cref="Unload"/> was called.!.
	/// </remarks>
	/// <param name='obj'>
	/// <c>true</c> if was the last receiver; otherwise, <c>false</c>.
	/// </param>
    public virtual bool UnloadReceivingObject(object obj)
    {
        bool lastElement = false;

        // Removes only one entry for a receiver that was added more than once.
        ReceivingObjects.Remove(obj);

        // Once the list is empty, the data is unloaded and true is returned.
        if (!ReceivingObjects.Any())
        {
            Unload();
            lastElement = true;
        }

        return lastElement;
    }

    public virtual bool HasReceivingObject(object obj)
    {
        return ReceivingObjects != null && ReceivingObjects.Contains(obj);
    }

	/// <summary>
	/// Unload this instance and trys to delete its data from memory.
	/// </summary> 
    public virtual void Unload()
	{
	}
	
	/// <summary>
	/// Determines whether this instance is unloaded.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is unloaded; otherwise, <c>false</c>.
	/// </returns> 
    public virtual bool IsUnloaded()
	{
		return UnLoaded;
	}
}
