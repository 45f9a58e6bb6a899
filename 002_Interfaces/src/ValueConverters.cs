/*
 * Converters map a raw value linearly as value * scale + offset. The int converter rounds the
 * result to the nearest int, and the float converter keeps it as a float. The base, bool and
 * string converters return the value unchanged. A value of the wrong type is logged and returned
 * as is.
 */
using System;
using UnityEngine;

public class ValueConverter
{
    private static ValueConverter _instance;
	
	public virtual System.Object CrestronConvert(System.Object val, float scale, float offset)
	{
		return val;
	}
}

public class ValueConverterInt : ValueConverter
{


	public override object CrestronConvert (object val, float scale, float offset)
	{
		try
		{

            if(!(val is int)) {
                Debug.Log("Value has wrong type.");
                return val;
            }

			float temp = (int)val;
			
			temp *= scale;
			
			temp += offset;
			
			// For example, 7 with scale 1.5 and offset 0.2 gives 10.7, which is returned as 11.
			return Mathf.RoundToInt(temp);
		}
		catch(Exception e)
		{
            Debug.Log(e.Message);
		}
		
		return val;

	}

}


public class ValueConverterFloat : ValueConverter
{

	public override object CrestronConvert (object val, float scale, float offset)
	{
		try
		{

            if(!(val is float)) {
                Debug.Log("Value has wrong type.");
                return val;
            }
			
			val = ((float)val) * scale;
			
			val = ((float)val) + offset;
			
		}
		catch(Exception ex)
		{
            Debug.Log(ex.Message);
		}
		
		return val;
	}

}


public class ValueConverterBool : ValueConverter
{

	public override object CrestronConvert (object val, float scale, float offset)
	{
		return val;
	}

}


public class ValueConverterString : ValueConverter
{

	public override object CrestronConvert (object val, float scale, float offset)
	{
		return val;
	}

}
