using UnityEngine;

/// <summary>
/// Extended SimpleConverterInt class
/// Can be used to convert a 0 to 50 slider value into a 1 to 21 Volumen value
/// </summary>
public class SliderToVolume : SimpleConverterInt 
{
    /// <summary>
    /// Constructor of this converter class.
    /// Overridees default Scale and Offset parameter
    /// </summary>
    public SliderToVolume()
    {
        // The value is slider * 0.4 + 1, so 0 gives 1 and 50 gives 21.
        Scale = 0.4f;
        Offset = 1.0f;
    }
}
