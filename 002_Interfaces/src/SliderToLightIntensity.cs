using UnityEngine;

/// <summary>
/// Extended SimpleConverterInt class
/// Can be used to convert a slider value into a lightintensity value in percent
/// </summary>
public class SliderToLightIntensity : SimpleConverterInt 
{
    /// <summary>
    /// Constructor
    /// Overrides default Scale and Offset Parameter.
    /// </summary>
    public SliderToLightIntensity()
    {
        // A slider value of 50 becomes RoundToInt(127.0) = 127.
        Scale = 2.54f;
        Offset = 0.0f;
    }
}
