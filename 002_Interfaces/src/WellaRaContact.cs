using System.Collections.Generic;
using UnityEngine;
using System.Xml.Schema;

/// <summary>
/// The WellaRaContact class for initialling the contactlist 
/// </summary>
public class WellaRaContact
{
    /// <summary>
    /// Gets or sets the contacts.
    /// </summary>
    /// <value>The contacts.</value>
    private Dictionary<string, ContactInfo> _contacts;
    /// <summary>
    /// Starts true; this class never changes it. It is set only through the ContactDirty property.
    /// </summary>
    private bool _contactDirty = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="WellaRaContact"/> class.
    /// </summary>
    public WellaRaContact()
    {
        if (_contacts == null)
        {
            _contacts = new Dictionary<string, ContactInfo>();
        }
    }

    /// <summary>
    /// Gets the contacts.
    /// </summary>
    /// <returns>The contacts.</returns>
    public Dictionary<string, ContactInfo> GetContacts()
    {
        return _contacts;
    }

    /// <summary>
    /// Tries to add a ContactInfo instance to the dictionary.
    /// </summary>
    /// <returns><c>true</c>, if to add was tryed, <c>false</c> otherwise.</returns>
    /// <param name="addInfo">Add info.</param>
    public bool TryToAdd(ContactInfo addInfo)
    {
        bool isAdded = false;
        // The key is the id string itself. Ids "7" and "07" are different keys.
        string contactId = addInfo.contactid.ToString();
        // A duplicate id is rejected and the existing entry is kept.
        if (!_contacts.ContainsKey(contactId))
        {
            _contacts.Add(contactId, addInfo);
            isAdded = true;
        }
        return isAdded;
    }

    /// <summary>
    /// Tries to delete the ContactInfo instance from the dictionary with a given key.
    /// </summary>
    /// <returns><c>true</c>, if to delete was tryed, <c>false</c> otherwise.</returns>
    /// <param name="contactId">Contact identifier.</param>
    public bool TryToDelete(string contactId)
    {
        bool isDeleted = false;
        if (_contacts.ContainsKey(contactId))
        {
            _contacts.Remove(contactId);
            isDeleted = true;
        }
        return isDeleted;
    }

    public ContactInfo GetContactInfoById(string contactId)
    {
        ContactInfo ret;

        // Returns null when the id is unknown.
        _contacts.TryGetValue(contactId, out ret);

        return ret;
    }

    /// <summary>
    /// Tries to get the name of a person by a given number.
    /// </summary>
    /// <returns><c>true</c>, if get was tryed, <c>false</c> otherwise.</returns>
    /// <param name="number">Number.</param>
    /// <param name="returnString">Return string.</param>
    public bool TryGetContactByNumber(string number, out string returnString)
    {
        bool returnB = false;
        returnString = string.Empty;
        // Does not stop at the first match: when several contacts share the number, the last one
        // enumerated wins.
        foreach (KeyValuePair<string, ContactInfo> item in _contacts)
        {
            if (item.Value.telephonenumber == number)
            {
                returnString = item.Value.name;
                returnB = true;
            }
        }
        return returnB;
    }

    /// <summary>
    /// Tries to update the information of a contact.
    /// </summary>
    /// <returns><c>true</c>, if to update was tryed, <c>false</c> otherwise.</returns>
    /// <param name="updateInfo">Update info.</param>
    /// <param name="name">Name.</param>
    /// <param name="number">Number.</param>
    public bool TryToUpdate(ContactInfo updateInfo, string name, string number)
    {
        bool isUpdated = false;
        string contactId = updateInfo.contactid.ToString();
        if (_contacts.ContainsKey(contactId))
        {
            // Builds a new ContactInfo with the three-argument constructor, so lastname and
            // texture of the old entry are dropped.
            ContactInfo cInfo = new ContactInfo(contactId, name, number);
            _contacts[contactId] = cInfo;
            isUpdated = true;
        }
        return isUpdated;
    }

    public bool ContactDirty
    {
        get
        {
            return _contactDirty;
        }
        set
        {
            _contactDirty = value;
        }
    }

    /// <summary>
    /// Gets the number of records.
    /// </summary>
    /// <returns>The number of records.</returns>
    public int GetNumberOfRecords()
    {
        return _contacts.Count;
    }

    /// <summary>
    /// Retrieves the Id from contacts for a new contact.
    /// </summary>
    /// <returns>The next identifier.</returns>
    public int GetNextId()
    {
        // Returns the lowest missing id among 0..Count-1. With keys "0","1","3" the result is 2.
        int nextId = -1;
        int counter = 0;
        bool isGenerated = false;
        foreach (ContactInfo item in _contacts.Values)
        {
            if (!_contacts.ContainsKey(counter.ToString()))
            {
                nextId = counter;
                isGenerated = true;
                break;
            }
            counter++;
        }
        // When no gap is found the result skips a value: keys "0","1" give 3, and an empty list
        // gives 1.
        if (!isGenerated)
        {
            nextId = ++counter;
        }
        return nextId;
    }

    #region ContactInfo

    /// <summary>
    /// The structur with all needed contact data
    /// </summary>
    public class ContactInfo
    {
        public string contactid;
        public string name;
        public string lastname;
        public string telephonenumber;
        public Texture2D texture;

        /// <summary>
        /// costructor with contact data and name split.
        /// </summary>
        /// <param name="contactid">Contactid.</param>
        /// <param name="firstname">Firstname.</param>
        /// <param name="lastname">Lastname.</param>
        /// <param name="telephonenumber">Telephonenumber.</param>
        public ContactInfo(string contactid, string firstname, string lastname, string telephonenumber)
        {
            this.contactid = contactid;
            this.name = firstname;
            this.lastname = lastname;
            this.telephonenumber = telephonenumber;
            // Texture starts null and is filled in elsewhere, if at all.
            this.texture = null;
        }

        /// <summary>
        /// parameterless costructor
        /// </summary>
        public ContactInfo()
        {
        }

        /// <summary>
        /// costructor with contact data.
        /// </summary>
        /// <param name="contactid">Contactid.</param>
        /// <param name="name">Name.</param>
        /// <param name="telephonenumber">Telephonenumber.</param>
        public ContactInfo(string contactid, string name, string telephonenumber)
        {
            // This constructor leaves lastname and texture null.
            this.contactid = contactid;
            this.name = name;
            this.telephonenumber = telephonenumber;
        }

        public void SetId(string id)
        {
            this.contactid = id;
        }

    }
    #endregion
}
