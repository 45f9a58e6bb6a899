/*
 * Holds one pending request as a plain data object: a function name, a parameter string and a
 * parameter SortedList, each set and read through its own getter/setter pair. The default
 * constructor leaves all three null until the setters are called, and nothing here keeps the
 * string and list forms in step.
 */
using System.Collections;

namespace PririVia{
public class PendingRequest{

    /// <summary>
    /// Requestfunktion (z.B. "rtImg")
    /// </summary>
    private string function;
    /// <summary>
    /// Requestparameterstring (z.B. ":1:24234")
    /// </summary>
    private string stringParameter;
    /// <summary>
    /// Requestparametersortedlist
    /// </summary>
    private SortedList sortedListParameter;


    public PendingRequest()
    {

    }

    //GETTER/SETTER
    public string getFunction()
    {
        return (function);
    }
    public void setFunction(string function)
    {
        this.function=function;
    }
    public string getStringParameter()
    {
        return(stringParameter);
    }
    public void setStringParamter(string stringParameter)
    {
        this.stringParameter=stringParameter;
    }
    public SortedList getSortedListParameter()
    {
        return(sortedListParameter);
    }
    public void setSortedListParameter(SortedList sortedListParameter)
    {
        this.sortedListParameter=sortedListParameter;
    }
}}
