using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Xml.Schema;
using System.Collections;
using System;
using System.Linq;

/// <summary>
/// The WellaRaBackend class
/// creates and initials all necessary and neccessary objects   
/// see also WellaRa
/// use case:
/// WellaRaBackend.GetInstance.CreateContacts();
///        yield return null;
///        
///        WellaRaBackend.GetInstance.CreateSources();
///        yield return null;
///        
///        WellaRaBackend.GetInstance.CreateDummiContact();
///        yield return null;
///        
///        WellaRaBackend.GetInstance.CreateDummiSource();
///        yield return null;
///</summary>
public class WellaRaBackend
{
    /// <summary>
    /// Instance from WellaRaBackend
    /// </summary>
    private static WellaRaBackend _instance = null;
    /// <summary>
    /// Replaced as a whole object when a list is reloaded. Hold a reference only for as long as it
    /// is needed.
    /// </summary>
    private WellaRaContact _contact;
    private WellaRaSource _source;

    /// <summary>
    /// Private constructor: instances come only from GetInstance, which also runs Init.
    /// </summary>
    private WellaRaBackend()
    {
    }

    /// <summary>
    ///  Gets the Contact object which contains a already created dictionary
    /// </summary>
    /// <returns>The contact.</returns>
    public WellaRaContact Contact
    {
        get
        {
            return _contact;
        }
    }

    /// <summary>
    ///  Gets the Source object which contains a already created dictionary
    /// </summary>
    /// <returns>The source.</returns>
    public WellaRaSource Source
    {
        get
        {
            return _source;
        }
    }

    /// <summary>
    /// Singleton GetInstance method
    /// </summary>
    /// <value>The get instance.</value>
    public static WellaRaBackend GetInstance
    {
        get
        {
                // Not locked. It is meant for Unity's main thread, where Coroutiner also runs.
                if (_instance == null)
                {
                    _instance = new WellaRaBackend();
                    // Init starts the contact and source loads as coroutines, so Contact and
                    // Source are empty until those finish.
                    _instance.Init();
                }
                return _instance;
        }
    }

    /// <summary>
    ///  Creates the Contact object which contains a created dictionary
    /// </summary>
    /// <returns>The contacts.</returns>
    public Coroutine CreateContacts()
    {
        // Callers can yield on the returned Coroutine to wait for the load to finish.
        return Coroutiner.Instance.StartCoroutine(CoroutineCreateContactList());
    }

    /// <summary>
    ///  Creates the Source object which contains a created dictionary
    /// </summary>
    /// <returns>The sources.</returns>
    public Coroutine CreateSources()
    {
        return Coroutiner.Instance.StartCoroutine(CoroutineCreateSources());
    }

    /// <summary>
    /// Creates a dummy contact.
    /// </summary>
    /// <returns>The dummi contact.</returns>
    public Coroutine CreateDummiContact()
    {
        return Coroutiner.Instance.StartCoroutine(CoroutineCreateDummyContacts());
    }

    /// <summary>
    /// Creates a dummy source.
    /// </summary>
    /// <returns>The dummi source.</returns>
    public Coroutine CreateDummiSource()
    {
        return Coroutiner.Instance.StartCoroutine(CoroutineCreateDummySource());
    }

    /// <summary>
    /// Creates the dummy source list as coroutine.
    /// </summary>
    /// <returns>The create dummi source.</returns>
    public IEnumerator CoroutineCreateDummySource()
    {
        WellaRaSource dummiList = new WellaRaSource();
        string _url = "file:///" + Application.dataPath + "/StreamingAssets/" + "dummiSource.xml";
        DataLoadingTask dataLoadingTask = new DataLoadingTask(_url, DataLoadingTask.DataType.Text);
        // Polled once per frame until the load completes.
        while (!dataLoadingTask.IsDone)
        {
            yield return null;
        }
        XmlDocument listdoc = new XmlDocument();
        listdoc.LoadXml(dataLoadingTask.Text);
        XmlNodeList valuelist = listdoc.GetElementsByTagName("value");
        if (valuelist != null)
        {
            foreach (XmlNode item in valuelist)
            {
                string sourceid = string.Empty;
                string sourcename = string.Empty;

                XmlNode node = item.SelectSingleNode("sourceid");
                if (node != null)
                {
                    sourceid = node.InnerText;
                }
                node = item.SelectSingleNode("sourcename");
                if (node != null)
                {
                    sourcename = node.InnerText;
                }

                // Entries with no id or no name are skipped. A non-numeric id makes int.Parse
                // throw and stops the coroutine before _source is replaced.
                if (!string.IsNullOrEmpty(sourcename) && !string.IsNullOrEmpty(sourceid))
                {
                    int sourceIndex = int.Parse(sourceid);
                    dummiList.Add(new WellaRaSource.SourceInfo(sourceIndex, sourcename));
                }
            }
            // The source list is swapped in only after parsing finishes, so readers never see a
            // half-filled list.
            _source = dummiList;
        }
    }

    /// <summary>
    /// Creates the source list as coroutine.
    /// </summary>
    /// <returns>The create sources.</returns>
    public IEnumerator CoroutineCreateSources()
    {
        WellaRaSource sources = new WellaRaSource();
        DataLoadingTask dataLoadingTask = new DataLoadingTask(_sourceURL, DataLoadingTask.DataType.Text);
        while (!dataLoadingTask.IsDone)
        {
            yield return null;
        }
        XmlDocument listdoc = new XmlDocument();
        listdoc.LoadXml(dataLoadingTask.Text);
        XmlNodeList valuelist = listdoc.GetElementsByTagName("value");
        if (valuelist != null)
        {
            foreach (XmlNode item in valuelist)
            {
                string sourceid = string.Empty;
                string sourcename = string.Empty;

                XmlNode node = item.SelectSingleNode("sourceid");
                if (node != null)
                {
                    sourceid = node.InnerText;
                }
                node = item.SelectSingleNode("sourcename");
                if (node != null)
                {
                    sourcename = node.InnerText;
                }
                if (!string.IsNullOrEmpty(sourcename) && !string.IsNullOrEmpty(sourceid))
                {
                    int sourceIndex = int.Parse(sourceid);
                    sources.Add(new WellaRaSource.SourceInfo(sourceIndex, sourcename));
                }
            }
            _source = sources;
        }
    }

    /// <summary>
    /// Adds a contact.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="number">Number.</param>
    public void AddContact(string name, string number)
    {
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(number))
        {
            return;
        }

        // The next free id is computed from the in-memory list. The file stores only name and
        // number, and ids are renumbered on reload.
        WellaRaContact.ContactInfo newContactInfo = new WellaRaContact.ContactInfo(_contact.GetNextId().ToString(), name, number);
        bool bSuccess = _contact.TryToAdd(newContactInfo);
        if (bSuccess)
        {
            // The file is written only after the in-memory add succeeds. Then the list is reloaded
            // from the file, which renumbers the ids.
            AddContactToXML(name, number);
            CreateContacts();
        }
    }

    /// <summary>
    /// Deletes a contact.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void DeleteContact(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return;
        }
        // Read before deleting, because the name and number are needed to find the XML node
        // afterwards. An unknown id gives null, but TryToDelete then fails and the null is never
        // used.
        WellaRaContact.ContactInfo deleteContactInfo = _contact.GetContactInfoById(id);
        bool bSuccess = _contact.TryToDelete(id);
        if (bSuccess)
        {

            // Removes the first XML contact with the same name and number. With duplicates, which
            // one is removed depends on file order.
            DeleteContactFromXML(deleteContactInfo.name, deleteContactInfo.telephonenumber);
            CreateContacts();
        }
    }

    /// <summary>
    /// Updates a contact.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="name">Name.</param>
    /// <param name="number">Number.</param>
    public void UpdateContact(string id, string name, string number)
    {
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(number) || string.IsNullOrEmpty(id))
        {
            return;
        }
        // Null for an unknown id, in which case nothing is updated.
        WellaRaContact.ContactInfo updateContactInfo = _contact.GetContactInfoById(id);
        if (updateContactInfo == null)
        {
            return;
        }
        bool bSuccess = _contact.TryToUpdate(updateContactInfo, name, number);
        if (bSuccess)
        {
            // An update is written to the file as remove plus append, so the updated contact moves
            // to the end of the file.
            DeleteContactFromXML(updateContactInfo.name, updateContactInfo.telephonenumber);
            AddContactToXML(name, number);
            CreateContacts();
        }
    }

    /// <summary>
    /// Determines name or number by telephone number.
    /// </summary>
    /// <returns>The name or number by number.</returns>
    /// <param name="number">Number.</param>
    public string GetNameOrNumberByNumber(string number)
    {
        string name = string.Empty;
        // Falls back to the raw number when no contact has that number.
        if (_contact.TryGetContactByNumber(number, out name))
        {
            return name;
        }
        return number;
    }

    /// <summary>
    /// Adds the contact to XML.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="telephonenumber">Telephonenumber.</param>
    private void AddContactToXML(string name, string telephonenumber)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(Application.dataPath + "/StreamingAssets/" + "ContactData.xml");
        XmlNode newContact = xmlDoc.CreateElement("contact");
        XmlNode newName = xmlDoc.CreateElement("name");
        XmlNode newTelephoneNumber = xmlDoc.CreateElement("telephonenumber");
        newName.InnerText = name;
        newTelephoneNumber.InnerText = telephonenumber;
        newContact.AppendChild(newName);
        newContact.AppendChild(newTelephoneNumber);
        // Appended under the document root, which DeleteContactFromXML expects to be named
        // "contacts".
        xmlDoc.DocumentElement.AppendChild(newContact);
        xmlDoc.Save(Application.dataPath + "/StreamingAssets/" + "ContactData.xml");
    }

    /// <summary>
    /// Deletes the contact from XML by number.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="number">Number.</param>
    private void DeleteContactFromXML(string name, string number)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(Application.dataPath + "/StreamingAssets/" + "ContactData.xml");
        // Each contact must have name and telephonenumber children, otherwise SelectSingleNode
        // returns null and InnerText throws.
        foreach (XmlNode item in xmlDoc.SelectNodes("contacts/contact"))
        {
            if (item.SelectSingleNode("name").InnerText == name && item.SelectSingleNode("telephonenumber").InnerText == number)
            {
                item.ParentNode.RemoveChild(item);
                // The file is saved at most once, for the first match only.
                xmlDoc.Save(Application.dataPath + "/StreamingAssets/" + "ContactData.xml");
                break;
            }
        }
    }

    /// <summary>
    /// Creates the contact list as coroutine.
    /// </summary>
    /// <returns>The create contact list.</returns>
    public IEnumerator CoroutineCreateContactList()
    {
        WellaRaContact contactList = new WellaRaContact();
        DataLoadingTask dataLoadingTask = new DataLoadingTask(_contactURL, DataLoadingTask.DataType.Text);
        while (!dataLoadingTask.IsDone)
        {
            yield return null;
        }
        XmlDocument listdoc = new XmlDocument();
        listdoc.LoadXml(dataLoadingTask.Text);
        XmlNodeList valuelist = listdoc.GetElementsByTagName("contact");
        if (valuelist != null)
        {
            // Ids are positions among valid entries: a skipped entry takes no id. Three valid
            // contacts get "0", "1", "2".
            int index = 0;
            foreach (XmlNode item in valuelist)
            {
                string name = string.Empty;
                string telephonenumber = string.Empty;

                XmlNode node = item.SelectSingleNode("name");
                if (node != null)
                {
                    name = node.InnerText;
                }
                node = item.SelectSingleNode("telephonenumber");
                if (node != null)
                {
                    telephonenumber = node.InnerText;
                }
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(telephonenumber))
                {
                    contactList.TryToAdd(new WellaRaContact.ContactInfo(index.ToString(), name, telephonenumber));
                    index++;
                }
            }
            _contact = contactList;
        }
    }

    /// <summary>
    /// Creates the dummy contact list as coroutine.
    /// </summary>
    /// <returns>The create dummi contacts.</returns>
    public IEnumerator CoroutineCreateDummyContacts()
    {
        WellaRaContact dummiList = new WellaRaContact();
        string _url = "file:///" + Application.dataPath + "/StreamingAssets/" + "dummiContacts.xml";
        DataLoadingTask dataLoadingTask = new DataLoadingTask(_url, DataLoadingTask.DataType.Text);
        while (!dataLoadingTask.IsDone)
        {
            yield return null;
        }
        XmlDocument listdoc = new XmlDocument();
        listdoc.LoadXml(dataLoadingTask.Text);
        XmlNodeList valuelist = listdoc.GetElementsByTagName("value");
        if (valuelist != null)
        {
            foreach (XmlNode item in valuelist)
            {
                string contactid = string.Empty;
                string firstname = string.Empty;
                string lastname = string.Empty;
                string telephonenumber = string.Empty;

                XmlNode node = item.SelectSingleNode("contactid");
                if (node != null)
                {
                    contactid = node.InnerText;
                }
                node = item.SelectSingleNode("firstname");
                if (node != null)
                {
                    firstname = node.InnerText;
                }
                node = item.SelectSingleNode("lastname");
                if (node != null)
                {
                    lastname = node.InnerText;
                }

                node = item.SelectSingleNode("telephonenumber");
                if (node != null)
                {
                    telephonenumber = node.InnerText;
                }
                // Here the telephone number is optional, while firstname, lastname and contactid
                // are required.
                if (!string.IsNullOrEmpty(firstname) && !string.IsNullOrEmpty(lastname) && !string.IsNullOrEmpty(contactid))
                {
                    int cId = int.Parse(contactid);
                    // Parsing and re-formatting normalizes the id, for example "007" becomes "7".
                    // Duplicate ids are dropped by TryToAdd.
                    dummiList.TryToAdd(new WellaRaContact.ContactInfo(cId.ToString(), firstname, lastname, telephonenumber));
                }
            }
            _contact = dummiList;
        }
    }

    /// <summary>
    /// Initialize the Backend instance by creating a
    /// WellaRaContact instance and
    /// WellaRaSource instance and calling the
    /// two startup creation methods
    /// </summary>
    public void Init()
    {
        // Empty objects first, so Contact and Source are never null while the coroutines are still
        // loading.
        _contact = new WellaRaContact();
        _source = new WellaRaSource();
        CreateContacts();
        CreateSources();
    }

    /// <summary>
    /// Sets the last name bold.
    /// </summary>
    /// <returns>The last name bold.</returns>
    /// <param name="text">Text.</param>
    private string SetLastNameBold(string text)
    {
        // Words are split on single spaces; double spaces give empty entries.
        List<string> splittedName = text.Trim().Split(' ').ToList<string>();
        string newName = string.Empty;
        if (splittedName.Count == 1)
        {
            return text;
        }
        else
        {
            foreach (string item in splittedName)
            {
                // Compared by value, so an earlier word equal to the last word is also bolded. For
                // "Ann Lee Lee" the result is "Ann <b>Lee</b><b>Lee</b>".
                if (item.Equals(splittedName.Last()))
                {
                    newName = newName + "<b>" + item + "</b>";
                }
                else
                {
                    newName = newName + item + " ";
                }
            }
        }
        return newName;
    }

    /// <summary>
    /// Static initializers call Application.dataPath, which Unity allows only on the main thread.
    /// </summary>
    static string _contactURL = "file:///" + Application.dataPath + "/StreamingAssets/" + "ContactData.xml";
    static string _sourceURL = "file:///" + Application.dataPath + "/StreamingAssets/" + "video_source.xml";
}
