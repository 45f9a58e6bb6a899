// AdaptationInterface.cs
// A class for adapting the current contents of the internal variable database to adaptation templates.
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Interfaces.Adaptation
{
    #region AdaptationInterface
    /// <summary>
    /// Fills Crestron and SetVariable command templates with current values from VariableDatabase.
    /// Load a template first, then determine values, then save. The two command dictionaries come
    /// from the parser's out parameters and are replaced on every load.
    /// </summary>
    public class AdaptationInterface
    {
        #region Private variables

        private delegate string DoEverythingDelegate(string xmlContent);
        private DoEverythingDelegate _doEverythingDelegate;

        private Dictionary<string, CrestronCommandStructure> _crestronCommandDictionary;
        private Dictionary<string, SetVariableCommandStructure> _setVariableCommandDictionary;

        private AdaptationFeeXmlParser _adaptationFeeXmlParser;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AdaptationInterface"/> class.
        /// </summary>
        public AdaptationInterface()
        {

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the aadaptation file.
        /// </summary>
        /// <param name="xmlContent">Content of the XML.</param>
        public void LoadAdaptationFile(string xmlContent)
        {
            // A new parser is made for every template, so SaveAdaptationFile always writes through
            // the parser of the most recent load.
            _adaptationFeeXmlParser = new AdaptationFeeXmlParser(xmlContent);
            // Both dictionaries are overwritten here. Any values set by an earlier DetermineValues
            // call are lost.
            _adaptationFeeXmlParser.LoadXmlFile(out _crestronCommandDictionary, out _setVariableCommandDictionary);
        }

        /// <summary>
        /// Determines the values by computing data from the database.
        /// </summary>
        public void DetermineValues()
        {
            // Both passes read from VariableDatabase and change the loaded structures in place.
            // Neither pass reads the other's results.
            DetermineSetVariableCommandValues();
            DetermineCrestronCommandValues();
        }

        /// <summary>
        /// Determines the values and save adaptation file.
        /// </summary>
        /// <returns></returns>
        public string DetermineValuesAndSaveAdaptationFile()
        {
            // Works on the template from the last LoadAdaptationFile call. Without an earlier
            // load, the dictionaries are null when the value passes iterate them.
            DetermineValues();
            return SaveAdaptationFile();
        }


        /// <summary>
        /// Handles the adaptation template.
        /// </summary>
        /// <param name="xmlContent">Content of the XML.</param>
        /// <returns></returns>
        public string HandleAdaptationTemplate(string xmlContent)
        {
            // Load, fill and serialize run as one step, so the returned XML always matches the
            // given template.
            LoadAdaptationFile(xmlContent);
            DetermineValues();
            return SaveAdaptationFile();
        }

        /// <summary>
        /// Runs HandleAdaptationTemplate on a delegate thread. The delegate is kept in a field, so
        /// only one call may be outstanding at a time. A second Begin call replaces the delegate
        /// that the first End call needs.
        /// </summary>
        public IAsyncResult BeginHandleAdaptationTemplate(string xmlContent, AsyncCallback callback, object state)
        {
            // VariableDatabase is read from the worker thread here.
            _doEverythingDelegate = new DoEverythingDelegate(HandleAdaptationTemplate);
            return _doEverythingDelegate.BeginInvoke(xmlContent, callback, state);
        }

        public string EndHandleAdaptationTemplate(IAsyncResult asyncResult)
        {
            // Must be given the IAsyncResult from the latest Begin call, because EndInvoke runs on
            // the delegate stored by that call.
            return _doEverythingDelegate.EndInvoke(asyncResult);
        }
        
        /// <summary>
        /// Saves the adaptation file.
        /// </summary>
        /// <returns></returns>
        public string SaveAdaptationFile()
        {
			// Before any template is loaded there is nothing to serialize, so an empty string is
			// returned.
			if(_adaptationFeeXmlParser == null)
			{
				return string.Empty;
			}
            
			if(_crestronCommandDictionary == null && _crestronCommandDictionary.Count == 0)
			{
				return string.Empty;
			}

            // Writes both dictionaries, with their current values, back through the parser that
            // loaded them.
            return _adaptationFeeXmlParser.SaveXmlFile(_crestronCommandDictionary, _setVariableCommandDictionary);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Determines the crestron command values.
        /// </summary>
        private void DetermineCrestronCommandValues()
        {
            // Commands without a crestronID value are left unchanged. Only commands that have one
            // get a rebuilt value list.
            foreach (KeyValuePair<string, CrestronCommandStructure> entry in _crestronCommandDictionary)
            {
                var valueList = new List<CrestronCommandStructure.ValueStruct>();

                // Find the crestronID value
                CrestronCommandStructure.ValueStruct crestronIDValue = FindCrestronIDInValueList(entry.Value.Values);

                // If there is a CrestronID
                if (!string.IsNullOrEmpty(crestronIDValue.ValueName))
                {
                    // Add the ID value first so it will get inserted at the first place in the templates (this is the CPU hard restriction)
                    valueList.Add(crestronIDValue);

                    // Determine all the value from the database and update the value list
                    foreach (CrestronCommandStructure.ValueStruct valueStruct in entry.Value.Values)
                    {
                        // Ordinal, case-sensitive match. "crestronId" would be treated as an
                        // ordinary value and looked up in the database.
                        if (!valueStruct.ValueName.Equals("crestronID"))
                        {
                            // Build key for variable database access
                            string variabelKey = crestronIDValue.Value + "_" + valueStruct.ValueName;

                            // Access the database
                            string variableValue = VariableDatabase.getInstance.GetValue<string>(variabelKey);

                            // ValueStruct is a value type, so a modified copy is added to the new
                            // list. The struct in the old list is not touched.
                            CrestronCommandStructure.ValueStruct newTemplateValueStruct = UpdateCrestronCommandValueStruct(valueStruct, variableValue);
                            valueList.Add(newTemplateValueStruct);
                        }
                    }

                    // Update the value list
                    entry.Value.SetValueList(valueList);
                }

            }
        }

        /// <summary>
        /// Determines the set variable command values.
        /// </summary>
        private void DetermineSetVariableCommandValues()
        {
            // Each variable is replaced by the string stored under its VariableName in
            // VariableDatabase.
            foreach (KeyValuePair<string, SetVariableCommandStructure> entry in _setVariableCommandDictionary)
            {
                // access the database to get the variable value
                string variableValue = VariableDatabase.getInstance.GetValue<string>(entry.Value.VariableName);

                // update the variable value
                entry.Value.SetValue(variableValue);
            }
        }

        /// <summary>
        /// Finds the crestron ID in value list.
        /// </summary>
        /// <param name="valueList">The value list.</param>
        /// <returns></returns>
        private CrestronCommandStructure.ValueStruct FindCrestronIDInValueList(List<CrestronCommandStructure.ValueStruct> valueList)
        {
            // Default struct with null fields. Callers use a null or empty ValueName to mean "no
            // crestronID".
            var retStruct = new CrestronCommandStructure.ValueStruct();
            foreach (CrestronCommandStructure.ValueStruct valueStruct in valueList)
            {
                // strings are case sensityv so look for the valueName crestronId
                if (valueStruct.ValueName.Equals("crestronID"))
                {
                    retStruct = valueStruct;
                    break;
                }
            }
            return retStruct;
        }

        /// <summary>
        /// Updates the crestron command value struct.
        /// </summary>
        /// <param name="valueStruct">The value struct.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private CrestronCommandStructure.ValueStruct UpdateCrestronCommandValueStruct(CrestronCommandStructure.ValueStruct valueStruct, string value)
        {
            // Assigning the struct copies it, so the caller's original struct keeps its old Value.
            var retValueStruct = valueStruct;
            retValueStruct.Value = value;
            return retValueStruct;
        }

        /// <summary>
        /// Debugs the log dictionarys.
        /// </summary>
        private void DebugLogDictionarys()
        {
            // Debug
            Debug.Log("Logging crestron command dictionary");
            // Diagnostic dump only. It expects both dictionaries to be loaded.
            foreach (KeyValuePair<string, CrestronCommandStructure> entry in _crestronCommandDictionary)
            {
                Debug.Log("Key: " + entry.Key +
                    "\r\nResource: " + entry.Value.Resource +
                    "\r\nCommand: " + entry.Value.Command + "\r\n");
            }

            Debug.Log("Logging set variable command dictionary");
            foreach (KeyValuePair<string, SetVariableCommandStructure> entry in _setVariableCommandDictionary)
            {
                Debug.Log("Key: " + entry.Key +
                    "\r\nVariableName: " + entry.Value.VariableName +
                    "\r\nValue: " + entry.Value.Value + 
                    "\r\nType: " + entry.Value.TypeName);
            }
        }

        /// <summary>
        /// Debugs the log XML content.
        /// </summary>
        private void DebugLogXmlContent()
        {
            // Logs exactly the XML that SaveAdaptationFile would return.
            string xmlContent = SaveAdaptationFile();
            Debug.Log(xmlContent);
        }

        #endregion
    }
    #endregion

    #region CrestronCommandStructure
    /// <summary>
    /// A class describing the format of a Crestron command object.
    /// </summary>
    public class CrestronCommandStructure
    {
        /// <summary>
        /// Mutable struct. Changing an element taken out of Values changes only a copy; to change
        /// the list, write the element back into it.
        /// </summary>
        public struct ValueStruct
        {
            /// <summary>
            /// The name of the value, as specified in the <name> tag of the commandType template.
            /// For example, port.
            /// </summary>
            public string ValueName;
            /// <summary>
            /// The value of the command, as specified in the <value> tag of the commandType template.
            /// For example, 40870.
            /// </summary>
            public string Value;
            /// <summary>
            /// Boolean value indicating whether or not the value is a variable.
            /// </summary>
            public bool IsVariable;

            /// <summary>
            /// On a copy, such as a foreach variable or a list element read through the indexer,
            /// this call does not change the stored struct.
            /// </summary>
            public void SetValue(string value)
            {
                Value = value;
            }
        }
        #region Public variables
        /// <summary>
        /// Gets the resource string of the Crestron command.
        /// </summary>
        /// <value>
        /// The resource string which identifies the resource on which the Crestron command operates on.
        /// For example, videoModePlayer or audioModePlayer or graphicsModePlayer.
        /// </value>
        public string Resource { get; private set; }
        /// <summary>
        /// Gets the command string of the Crestron command.
        /// </summary>
        /// <value>
        /// The command string which maps to the corresponding command the resource should execute.
        /// For example, setVolumeReductionDb or setNextPage.
        /// </value>
        public string Command { get; private set; }
        /// <summary>
        /// Gets the values of the command.
        /// </summary>
        /// <value>
        /// The values of the command.
        /// </value>
        public List<ValueStruct> Values { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CrestronCommandStructure"/> class.
        /// </summary>
        public CrestronCommandStructure()
        {
            InitializeValuesList();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CrestronCommandStructure"/> class.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="command">The command.</param>
        public CrestronCommandStructure(string resource, string command)
        {
            SetResource(resource);
            SetCommand(command);
            InitializeValuesList();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CrestronCommandStructure"/> class.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="command">The command.</param>
        /// <param name="value">The value.</param>
        public CrestronCommandStructure(string resource, string command, ValueStruct value)
        {
            SetResource(resource);
            SetCommand(command);
            InitializeValuesList();

            AddValue(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CrestronCommandStructure"/> class.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="command">The command.</param>
        /// <param name="values">The values.</param>
        public CrestronCommandStructure(string resource, string command, List<ValueStruct> values)
        {
            // Takes the caller's list itself as Values rather than copying it. A null list leaves
            // Values null, and AddValue would then throw.
            SetResource(resource);
            SetCommand(command);
            Values = values;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the resource.
        /// </summary>
        /// <param name="resource">The resource.</param>
        public void SetResource(string resource)
        {
            Resource = resource;
        }

        /// <summary>
        /// Sets the command.
        /// </summary>
        /// <param name="command">The command.</param>
        public void SetCommand(string command)
        {
            Command = command;
        }

        /// <summary>
        /// Adds the value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void AddValue(ValueStruct value)
        {
            Values.Add(value);
        }

        /// <summary>
        /// Sets the value list.
        /// </summary>
        /// <param name="valueList">The value list.</param>
        public void SetValueList(List<ValueStruct> valueList)
        {
            // Values is replaced by the caller's list, which the structure then holds directly.
            // The old list is emptied first, so anyone else holding a reference to it sees an
            // empty list.
            Values.Clear();
            Values = valueList;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes the values list.
        /// </summary>
        private void InitializeValuesList()
        {
            Values = new List<ValueStruct>();
        }
        #endregion
    }
    #endregion

    #region SetVariableCommandStructure
    /// <summary>
    /// A class describing the format of a SetVariable command object.
    /// </summary>
    public class SetVariableCommandStructure
    {
        #region Public Variables

        /// <summary>
        /// Gets the name of the variable.
        /// </summary>
        /// <value>
        /// The name of the variable.
        /// </value>
        public string VariableName { get; private set; }
        /// <summary>
        /// Gets the variable value.
        /// </summary>
        /// <value>
        /// The variable value.
        /// </value>
        public string Value { get; private set; }
        /// <summary>
        /// Gets the name of the variable type.
        /// </summary>
        /// <value>
        /// The name of the variable type.
        /// </value>
        public string TypeName { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SetVariableCommandStructure"/> class.
        /// </summary>
        public SetVariableCommandStructure()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetVariableCommandStructure"/> class.
        /// </summary>
        /// <param name="variableName">Name of the variable.</param>
        /// <param name="value">The value.</param>
        /// <param name="typeName">Name of the type.</param>
        public SetVariableCommandStructure(string variableName, string value, string typeName)
        {
            // Plain setters with no validation; null values are stored as given.
            SetVariableName(variableName);
            SetValue(value);
            SetTypeName(typeName);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the name of the variable.
        /// </summary>
        /// <param name="variableName">Name of the variable.</param>
        public void SetVariableName(string variableName)
        {
            VariableName = variableName;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetValue(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Sets the name of the type.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        public void SetTypeName(string typeName)
        {
            TypeName = typeName;
        }
        #endregion
    }
    #endregion
}
