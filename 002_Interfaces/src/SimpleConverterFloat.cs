using UnityEngine;
using System;

/// <summary>
/// Simple converter for float values
/// </summary>
public class SimpleConverterFloat : IValueConverter
{
    /// <summary>
    /// Constructor
    /// <para>-> sets default scale (1.0f)</para>
    /// <para>-> sets default offset (0.0f)</para>
    /// </summary>
    public SimpleConverterFloat()
    {
        Scale = 1.0f;           //Default value;
        Offset = 0.0f;          //Default value;
    }

    /// <summary>
    /// Scale
    /// Can be important if there is a converter mapping a slider value (0.0f - 5.0f)
    /// to a vector value ( (0.0f, 0.0f, 0.0f) - (5.0f, 5.0f, 5.0f) )
    /// </summary>
    public float Scale
    {
        get;
        set;
    }

    /// <summary>
    /// Offset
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
    /// Convert a float value by the scale and offset of this converter class
    /// </summary>
    /// <param name="value">The ingoing copied object</param>
    /// <returns>The outgoing converted object</returns>
    public object Convert(object value)
    {
        try
        {
            //Check type of value
            if (!(value is float))
            {
                UnityEngine.Debug.Log("Value has wrong type.");
                return value;
            }

            // The result is value * Scale + Offset. For example, with Scale 2 and Offset 1, 3f
            // becomes 7f. Input that is not a float, including int or double, is returned
            // unchanged.
            value = (float) value * Scale;
            value = (float)value + Offset;
            
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.Log(exc.Message);
        }

        return value;
    }

    /// <summary>
    /// ConvertBack method
    /// Converts the value float value back by the scale and offset adjusted in this 
    /// SimpleConverterFloat Object
    /// </summary>
    /// <param name="value">The ingoing copied object</param>
    /// <returns>The outgoing converted object</returns>
    public object ConvertBack(object value)
    {
        try
        {
            //check type of value
            if (!(value is float))
            {
                UnityEngine.Debug.Log("Value has wrong type.");
                return value;
            }

            // This is the inverse of Convert: (value - Offset) / Scale. For example, 7f gives 3f
            // with Scale 2 and Offset 1. A Scale of 0 gives infinity or NaN, not an exception.
            value = (float)value - Offset;
            value = (float)value / Scale;
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.Log(exc.Message);
        }

        return value;
    }
}
