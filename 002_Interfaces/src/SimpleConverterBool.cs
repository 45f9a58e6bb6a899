using UnityEngine;

/// <summary>
/// Simple converter for bool values
/// </summary>
public class SimpleConverterBool : IValueConverter 
{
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
    /// Convert method
    /// Ingoing values are the same parameter as the outgoing values
    /// (just returns the ingoing value)
    /// </summary>
    /// <param name="value">Ingoing value</param>
    /// <returns>value</returns>
    public object Convert(object value)
    {
        // Values pass through unchanged in both directions. Scale and Offset exist only to satisfy
        // IValueConverter and are ignored.
        return value;
    }

    /// <summary>
    /// ConvertBack method
    /// Ingoing values are the same parameter as the outgoing values
    /// (just returns the ingoing value)
    /// </summary>
    /// <param name="value">Ingoing value</param>
    /// <returns>value</returns>
    public object ConvertBack(object value)
    {
        return value;
    }
}
