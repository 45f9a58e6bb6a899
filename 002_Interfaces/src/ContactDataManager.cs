/*
 * Supplies contact rows to a table view. UpdateData copies the backend's contact dictionary into a
 * list sorted by name and clears the backend's dirty flag. GetText, GetInt and GetImage then read
 * fields from that list by row index. IsDirty reports the backend flag, so a caller can tell when
 * UpdateData needs to run again. GetCount asks the backend for its record count instead of
 * counting the cached list. ContactDataManager itself has only an empty constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Cradle;

public class ContactDataManager
{
    public ContactDataManager()
    {
    }
}

/// <summary>
/// This class is used to update data from the contact database and communicates
/// with the TableDataSource Interface.
/// </summary>
public class TableDataContactList : ITableDataInterface
{
    /// <summary>
    /// Snapshot of the backend's contacts, sorted by name. It is null until UpdateData first runs,
    /// so GetText, GetInt and GetImage depend on that call having happened.
    /// </summary>
    private List<WellaRaContact.ContactInfo> _contacts;
    private WellaRaContact.ContactInfo _selectetContact;

    public TableDataContactList()
    {
    }
        
        
    /// <summary>
    /// The module argument is not used; the list is filled only by UpdateData.
    /// </summary>
    public void Initialize(Module module = null)
    {

    }
        
    public void UpdateData()
    {
        Dictionary<string, WellaRaContact.ContactInfo> dummyList = WellaRaBackend.GetInstance.Contact.GetContacts();

        _contacts = dummyList.Values.ToList();

        // Ordering uses the name field, which GetText serves as firstname, with OrderBy's default
        // string comparison. For example, contacts named Jane, Adam and Eve end up as Adam, Eve,
        // Jane.
        _contacts = _contacts.OrderBy(x => x.name).ToList();
            
        // The flag is cleared only after the copy, so IsDirty returns false until the backend sets
        // it again.
        WellaRaBackend.GetInstance.Contact.ContactDirty = false;
    }

    public bool IsDirty()
    {
        return WellaRaBackend.GetInstance.Contact.ContactDirty;
    }

    public string GetText(string fieldId, int listIndex)
    {
        string text = string.Empty;
        // A row at or past the end of the cached list gives an empty string instead of throwing.
        if (listIndex >= _contacts.Count)

        {
            return text;
        }

        WellaRaContact.ContactInfo info = _contacts [listIndex];
        // Unknown field ids fall to the default branch and return an empty string. fullname passes
        // the name field through SetLastNameBold, while fullname_edit returns it plain.
        switch (fieldId)

        {
            case "firstname":
                text = info.name;
                break;

            case "lastname":
                text = info.lastname;
                break;

            case "telephonenumber":
                text = info.telephonenumber;
                break;

            case "fullname":
                text = SetLastNameBold(info.name);
                break;
                    
            case "fullname_edit":
                text = info.name;
                break;
                    
            case "contactid":
                text = info.contactid;
                break;
            default:

                break;
                
        }
        return text;
    }

    /// <summary>
    /// Returns 0 for every field id and row.
    /// </summary>
    public int GetInt(string fieldId, int listIndex = 0)
    {
        int value = 0;
        if (listIndex >= _contacts.Count)

        {
            return value;
        }

        WellaRaContact.ContactInfo info = _contacts [listIndex];

        return value;
    }

    public Texture2D GetImage(string fieldId, int listIndex)
    {
        Texture2D texture = null;
        if (listIndex >= _contacts.Count)

        {
            return texture;
        }

        // Only the image field id yields a texture; any other id returns null.
        switch (fieldId)

        {
            case "image":
                texture = _contacts [listIndex].texture;
                break;
                
        }
        return texture;
    }

    public int GetCount()
    {
        // Reads the backend's record count directly rather than the size of _contacts.
        return WellaRaBackend.GetInstance.Contact.GetNumberOfRecords();
    }

    /// <summary>
    /// Sets the last name of a given contact bold.
    /// </summary>
    /// <returns>Contact name with last name highlighted as bold.</returns>
    /// <param name="text">Contact name.</param>
    private string SetLastNameBold(string text)
    {
        // Splits the trimmed name on single spaces and wraps the last word in bold tags. For
        // example, Mary Ann Doe becomes Mary Ann <b>Doe</b>, with no trailing space after the bold
        // word.
        List<string> contactNames = text.Trim().Split(' ').ToList();
        string namestring = String.Empty;
        // A one-word name is returned exactly as passed in, untrimmed and without tags.
        if (contactNames.Count == 1)
        {
            return text;
        }
            

        foreach (string s in contactNames)
        {
            if (s.Equals(contactNames.Last()))
            {
                namestring += "<b>" + s + "</b>";
            }
            else
            {
                namestring += s + " ";
            }
                
        }

        return namestring;
    }

        
        

}
