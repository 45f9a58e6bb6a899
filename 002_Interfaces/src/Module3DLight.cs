/*
 * At Init, a Unity Light is added to the module's own object and configured from XML. The "type"
 * text picks the light type and decides whether range and spot angle are read. Attributes on the
 * "type" tag set color and intensity. For non-area lights, the shadow mode and render mode are
 * also read. SetVisible toggles the Light component's enabled flag, and IsPaintVisible reports
 * that flag, returning false when no Light is attached.
 */
using UnityEngine;

public class Module3DLight : Module3D
{
	private LightType _type;

	public override void Init(XMLNode node)
	{
		base.Init(node);
		Light light = gameObject.AddComponent<Light>();
		XMLPropertyManager xmlPropertyManager = XMLPropertyManager.getInstance;

		// light type
		string strType = xmlPropertyManager.GetString(node, "type");
		// A missing or unrecognised type string leaves the new Light's default type in place.
		// Range is read only for spot and point lights, and spot angle only for spot lights.
		if(strType == "directional")
			light.type = LightType.Directional;
		else if(strType == "spot")
		{
			light.type = LightType.Spot;
			if(xmlPropertyManager.hasTag(node, "range"))
				light.range = xmlPropertyManager.GetFloat(node, "range");
			if(xmlPropertyManager.hasTag(node, "spotangle"))
				light.spotAngle = xmlPropertyManager.GetFloat(node, "spotangle");
		}
		else if(strType == "point")
		{
			light.type = LightType.Point;
			if(xmlPropertyManager.hasTag(node, "range"))
				light.range = xmlPropertyManager.GetFloat(node, "range");
		}
		else if(strType == "area")
			light.type = LightType.Area;

		// color & intensity
		var attr = xmlPropertyManager.GetAttributes(node, "type");
		if(attr.HasAttribute("color"))
			light.color = attr.GetColor("color");
		if(attr.HasAttribute("intensity"))
			light.intensity = attr.GetFloat ("intensity");

		// other parameters, if not area light
		if(light.type != LightType.Area)
		{
			// shadow
			if(xmlPropertyManager.hasTag(node, "shadow"))
			{
				string strShadow = xmlPropertyManager.GetString(node, "shadow");
				if(strShadow == "hard")
				{
					light.shadows = LightShadows.Hard;
					var attrShadow = xmlPropertyManager.GetAttributes(node, "shadow");
					if(attrShadow.HasAttribute("strength"))
						light.shadowStrength = attrShadow.GetFloat("strength");
					if(attrShadow.HasAttribute("bias"))
						light.shadowBias = attrShadow.GetFloat("bias");
				}
				else if (strShadow == "soft")
				{
					light.shadows = LightShadows.Soft;
					var attrShadow = xmlPropertyManager.GetAttributes(node, "shadow");
					if(attrShadow.HasAttribute("strength"))
						light.shadowStrength = attrShadow.GetFloat("strength");
					if(attrShadow.HasAttribute("bias"))
						light.shadowBias = attrShadow.GetFloat("bias");
				}
			}
			else
			{
				// With no shadow tag, shadows are turned off. A shadow value other than "hard" or
				// "soft" leaves the Light's default shadow setting, and strength and bias are then
				// ignored.
				light.shadows = LightShadows.None;
			}

			// flare
			if(xmlPropertyManager.hasTag(node, "cookie") && xmlPropertyManager.hasTag(node, "flare"))
			{
				// Render mode is only touched when both cookie and flare tags exist. An unknown
				// rendermode value leaves the mode unchanged.
				if(xmlPropertyManager.hasTag(node, "rendermode"))
				{
					string strRenderMode = xmlPropertyManager.GetString(node, "rendermode");
					if(strRenderMode == "important")
						light.renderMode = LightRenderMode.ForcePixel;
					else if (strRenderMode == "notimportant")
						light.renderMode = LightRenderMode.ForceVertex;
				}
				else
					light.renderMode = LightRenderMode.Auto;
			}
		}
	}

	public override void SetVisible(bool visible)
	{
		Light light = gameObject.GetComponent<Light>();
		if(light)
			light.enabled = visible;
	}

	public override bool IsPaintVisible()
	{
		Light light = gameObject.GetComponent<Light>();
		if(light == null)
			return false;

		if(light.enabled)
			return true;

		return false;
	}
}
