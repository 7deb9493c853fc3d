// Stand-in for the Runtime Preview Generator asset (global RuntimePreviewGenerator): nothing is
// rendered, so a preview is a texture of the asked size filled with the background colour.
using System;
using UnityEngine;

public static class RuntimePreviewGenerator
{
    public static Color BackgroundColor { get; set; } = new Color(0.3f, 0.3f, 0.3f, 1f);

    public static void GenerateModelPreviewAsync(Action<Texture2D> callback, Transform model, int width = 64,
        int height = 64, bool shouldCloneModel = false, bool shouldIgnoreParticleSystems = true)
    {
        var texture = new Texture2D(width, height);
        var pixels = new Color[width * height];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = BackgroundColor;
        }
        texture.SetPixels(pixels);
        texture.Apply();
        callback?.Invoke(texture);
    }
}
