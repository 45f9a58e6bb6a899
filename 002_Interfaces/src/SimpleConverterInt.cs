using UnityEngine;
using System;

/// <summary>
/// Simple converter for int values
/// </summary>
public class SimpleConverterInt : IValueConverter 
{
    /// <summary>
    /// Constructor
    /// <para>-> sets default scale (1.0f)</para>
    /// <para>-> sets default offset (0.0f)</para>
    /// </summary>
    public SimpleConverterInt()
    {
        Scale = 1.0f;           //Default value;
        Offset = 0.0f;          //Default value;
    }

    /// <summary>
    /// Scale Values
    /// Can be important if there is a converter mapping a slider value (0.0f - 5.0f)
    /// to a vector value ( (0.0f, 0.0f, 0.0f) - (5.0f, 5.0f, 5.0f) )
    /// </summary>
    public float Scale
    {
        get;
        set;
    }

    /// <summary>
    /// Offset Value
    /// Can be important if there is a converter mapping a slider value (0.0f - 5.0f)
    /// to a vector value ( (0.0f, 0.0f, 0.0f) - (5.0f, 5.0f, 5.0f) )
    /// </summary>
    public float Offset
    {
        get;
        set;
    }

    /// <summary>
    /// Convert Method
    /// Convert a int value by the scale and offset of this converter class
    /// </summary>
    /// <param name="value">The ingoing copied object</param>
    /// <returns>The outgoing converted object</returns>
    public virtual object Convert(object value)
    {
        try
        {
            //Check type of value
            if (!(value is int) && !(value is float))
            {
                UnityEngine.Debug.Log("Value has wrong type.");
                return value;
            }

            //cast from int to float if value is type of int
            if (value is int)
            {
                // A boxed int cannot be unboxed straight to float, so it is converted to a boxed
                // Single first.
                value = System.Convert.ChangeType(value, TypeCode.Single);
            }

            //convert value by scale and offset
            float newValue = (float)value * Scale;
            newValue = newValue + Offset;

            // The result is always an int, rounded by Mathf.RoundToInt, which rounds halves to
            // even. For example, 2.5 becomes 2.
            return Mathf.RoundToInt(newValue);
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.Log(exc.Message);
        }

        return value;
    }

    /// <summary>
    /// ConvertBack method
    /// Converts the value back by the scale and offset adjusted in this 
    /// SimpleConverterInt Object
    /// </summary>
    /// <param name="value">The ingoing copied object</param>
    /// <returns>The outgoing converted object</returns>
    public object ConvertBack(object value)
    {
        try
        {
            //check type of value
            if (!(value is int) && !(value is float))
            {
                // A null value makes GetType throw here. The catch logs it and returns null.
                UnityEngine.Debug.Log("Value has wrong type: " + value.GetType().ToString());
                return value;
            }

            //cast from int to float if value is type of int
            if (value is int)
            {
                value = System.Convert.ChangeType(value, TypeCode.Single);
            }

            //convert value back by scale and offset
            value = (float)value - Offset;
            // With Scale 0 the division gives infinity, and RoundToInt of that does not throw.
            float newValue = (float) value / Scale;

            return Mathf.RoundToInt(newValue);
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.Log(exc.Message);
        }

        return value;
    }
}
