using UnityEngine;
using System;

/// <summary>
/// Extended SimpleConverterInt class
/// Can be used to convert a 0 to 20 slider value into a 0 to 100 Volumen value
/// </summary>
public class SliderToVolumeForumTouch : SimpleConverterInt 
{
    /// <summary>
    /// Constructor
    /// Overrides default Scale and Offset Parameter.
    /// </summary>
    public SliderToVolumeForumTouch()
    {
        Scale = 5.0f;
        Offset = 0.0f;
    }


    /// <summary>
    /// Convert method
    /// Overrides this method, because the SliderToVolumeForumTouch class need to round the float
    /// value (10,4 if the slider value would be 2) before calculation (10,4 * Scale).
    /// </summary>
    /// <param name="value">Ingoing Object (copy)</param>
    /// <returns>A outgoing Object (copy)</returns>
    public override object Convert(object value)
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
                value = System.Convert.ChangeType(value, TypeCode.Single);
            }

            //convert value by scale and offset
            float newValue = Mathf.RoundToInt( (float)value) * Scale;
            newValue = newValue + Offset;

            return Mathf.RoundToInt(newValue);
        }
        catch (Exception exc)
        {
            UnityEngine.Debug.Log(exc.Message);
        }

        return value;
    }

}
