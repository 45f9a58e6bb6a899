/*
 * Applies engine quality, render and cursor settings from an XML configuration node. Init first
 * runs the base Module initialisation. It then checks each tag separately and changes a setting
 * only when its tag is present, so absent tags keep the current values. Some integer tags are
 * clamped into a narrower range before being applied, and the fog details are read only inside the
 * fogOn branch.
 */
using UnityEngine;

public class ModuleSceneManager : Module
{
    public override void Init(XMLNode node)
    {
        base.Init(node);

        XMLPropertyManager xml = XMLPropertyManager.getInstance;

        if (xml.hasTag(node, "antiAliasing"))
        {
            int antiAliasing = xml.GetInt(node, "antiAliasing");
            // Caps the value at 8 and rounds odd values down to even: 3 becomes 2, 7 becomes 6, 1
            // becomes 0, and 12 becomes 8.
            if (antiAliasing > 8)
                antiAliasing = 8;
            else if (antiAliasing % 2 != 0)
                antiAliasing--;

            QualitySettings.antiAliasing = antiAliasing;
        }
        if (xml.hasTag(node, "textureQuality"))
        {
            int textureQuality = xml.GetInt(node, "textureQuality");
            // Values above 2 become 2; for masterTextureLimit, 0 is full resolution, 1 is half and
            // 2 is quarter.
            if (textureQuality > 2)
                textureQuality = 2;

            QualitySettings.masterTextureLimit = textureQuality;
        }
        if (xml.hasTag(node, "pixelLightCount"))
        {
            int pixelLightCount = xml.GetInt(node, "pixelLightCount");
            // pixelLightCount, like shadowDistance and lodBias, is passed through without range
            // checks.
            QualitySettings.pixelLightCount = pixelLightCount;
        }
        if (xml.hasTag(node, "anisotropicTextures"))
        {
            // Enum values are parsed by XMLPropertyManager helpers such as GetAnisotropicFiltering
            // rather than in this class.
            AnisotropicFiltering anisotropicFiltering = xml.GetAnisotropicFiltering(node, "anisotropicTextures");
            QualitySettings.anisotropicFiltering = anisotropicFiltering;
        }
        if (xml.hasTag(node, "softParticles"))
        {
            bool softParticles = xml.GetBool(node, "softParticles");
            QualitySettings.softParticles = softParticles;
        }
        if (xml.hasTag(node, "shadowProjection"))
        {
            ShadowProjection shadowProjection = xml.GetShadowProjection(node, "shadowProjection");
            QualitySettings.shadowProjection = shadowProjection;
        }
        if (xml.hasTag(node, "shadowCascades"))
        {
            int shadowCascades = xml.GetInt(node, "shadowCascades");
            // Maps the value onto 1, 2 or 4 cascades: 3 or anything above 4 becomes 4, and 0 or
            // less becomes 1, so 3 becomes 4 and -2 becomes 1.
            if (shadowCascades > 4 || shadowCascades == 3)
                shadowCascades = 4;
            else if (shadowCascades < 1)
                shadowCascades = 1;

            QualitySettings.shadowCascades = shadowCascades;
                
        }
        if (xml.hasTag(node, "shadowDistance"))
        {
            float shadowDistance = xml.GetFloat(node, "shadowDistance");
            QualitySettings.shadowDistance = shadowDistance;
        }
        if (xml.hasTag(node, "blendWeights"))
        {
            BlendWeights blendWeights = xml.GetBlendWeights(node, "blendWeights");
            QualitySettings.blendWeights = blendWeights;
        }
        if (xml.hasTag(node, "vSyncCount"))
        {
            int vSyncCount = xml.GetInt(node, "vSyncCount");
            // Keeps the value in the range 0 to 2. A value of 0 turns vertical sync off, 1 waits
            // for every vertical blank and 2 for every second one. For example, 5 becomes 2 and -1
            // becomes 0.
            if (vSyncCount > 2)
                vSyncCount = 2;
            else if (vSyncCount < 0)
                vSyncCount = 0;

            QualitySettings.vSyncCount = vSyncCount;
        }
        if (xml.hasTag(node, "lodBias"))
        {
            float lodBias = xml.GetFloat(node, "lodBias");
            QualitySettings.lodBias = lodBias;
        }
        if (xml.hasTag(node, "lodLevel"))
        {
            int maxLodLevel = xml.GetInt(node, "lodLevel");
            // Negative values become 0, the most detailed level.
            if (maxLodLevel < 0)
                maxLodLevel = 0;

            QualitySettings.maximumLODLevel = maxLodLevel;
        }
        if (xml.hasTag(node, "particleRaycastBudget"))
        {
            int particleRaycastBudget = xml.GetInt(node, "particleRaycastBudget"); 
            // Negative budgets become 0.
            if (particleRaycastBudget < 0)
                particleRaycastBudget = 0;

            QualitySettings.particleRaycastBudget = particleRaycastBudget;
        }

        #region Render Settings
        if (xml.hasTag(node, "qualityLevel"))
        {
            // Runs after the individual quality tags above, so the selected level's own stored
            // values are applied last.
            int qualityLevel = xml.GetQualityLevel(node, "qualityLevel");
            QualitySettings.SetQualityLevel(qualityLevel);
        }
        if (xml.hasTag(node, "fogOn"))
        {
            // The fog detail tags below are read only when the fogOn tag exists, whatever its
            // value, so fogColor or fogDensity given without fogOn are ignored.
            RenderSettings.fog = xml.GetBool(node, "fogOn");
            if (xml.hasTag(node, "fogColor"))
            {
                Color fogColor = xml.GetColor(node, "fogColor");
                RenderSettings.fogColor = fogColor;
            }

            if (xml.hasTag(node, "fogMode"))
            {
                FogMode fogMode = xml.GetFogMode(node, "fogMode");
                RenderSettings.fogMode = fogMode;
            }

            if (xml.hasTag(node, "fogDensity"))
            {
                float fogDensity = xml.GetFloat(node, "fogDensity");
                RenderSettings.fogDensity = fogDensity;
            }

            if (xml.hasTag(node, "linearFogStart"))
            {
                float fogLinearStart = xml.GetFloat(node, "linearFogStart");
                RenderSettings.fogStartDistance = fogLinearStart;
            }

            if (xml.hasTag(node, "linearFogEnd"))
            {
                float fogLinearEnd = xml.GetFloat(node, "linearFogEnd");
                RenderSettings.fogEndDistance = fogLinearEnd;
            }
        }


        // The ambient, halo and flare tags apply regardless of the fog settings.
        if (xml.hasTag(node, "ambientLight"))
        {
            Color ambientLight = xml.GetColor(node, "ambientLight");
            RenderSettings.ambientLight = ambientLight;
        }

        if (xml.hasTag(node, "haloStrength"))
        {
            float haloStrength = xml.GetFloat(node, "haloStrength");
            RenderSettings.haloStrength = haloStrength;
        }

        if (xml.hasTag(node, "flareStrength"))
        {
            float flareStrength = xml.GetFloat(node, "flareStrength");
            RenderSettings.flareStrength = flareStrength;
        }
        #endregion Render Settings
        if (xml.hasTag(node, "showCursor"))
        {
            bool cursorVisible = xml.GetBool(node, "showCursor");
            // Sets only visibility; the cursor lock state is left unchanged.
            Cursor.visible = cursorVisible;
        }
    }
}
