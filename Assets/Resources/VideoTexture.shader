% Placeholder for the shader VideoTexture (the engine asset is not in the repository): Resources.Load gives the Shader named after this file.
