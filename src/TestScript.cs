/*
 * Renders a PNG preview of every component prefab in the database. Start places a hidden instance
 * of each prefab at the origin. A coroutine then activates the instances and asks
 * RuntimePreviewGenerator to render each one asynchronously. Once one texture per instance has
 * arrived, it writes each texture as a PNG named after its component under SavePath.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TestScript : MonoBehaviour
{
    public string SavePath;
    public DatabaseComponents database;
    public int PNGSize;
    private List<GameObject> allPrefabs;
    private List<GameObject> allInstance;
    private List<Texture2D> allTextures;
    void Start()
    {
        allPrefabs = new List<GameObject>();
        foreach (var guild in database.databaseGuilds)
            foreach (var go in guild.guildComponents)
                allPrefabs.Add(go);

        allInstance = new List<GameObject>();
        foreach (var go in allPrefabs)
        {
            var instance = Instantiate(go, Vector3.zero, Quaternion.identity);
            instance.SetActive(false);
            allInstance.Add(instance);
        }

        StartCoroutine(StartPhotoShoot());
    }

    IEnumerator StartPhotoShoot()
    {
        allTextures = new List<Texture2D>();
        List<string> allNames = new List<string>();
        // Uses a fully transparent background, so the saved images have no backdrop.
        RuntimePreviewGenerator.BackgroundColor = new Color(0, 0, 0, 0);
        foreach (var instance in allInstance)
        {
            instance.SetActive(true);
            allNames.Add(instance.GetComponent<ShipComponentBase>().ComponentName);
            RuntimePreviewGenerator.GenerateModelPreviewAsync(OnTextureRender, instance.transform, PNGSize, PNGSize, false, true);
        }

        // The render callbacks arrive later, so the coroutine waits until the texture count equals
        // the instance count.
        yield return new WaitUntil(() => allTextures.Count == allInstance.Count);

        List<byte[]> bytes = allTextures.Select(t => t.EncodeToPNG()).ToList();

        for (int i = 0; i < allTextures.Count; i++)
        {
            // Names and textures are paired by position: the i-th file takes the i-th name and the
            // i-th texture to arrive.
            string currPath = SavePath + "\\" + allNames[i] + ".png";
            System.IO.File.WriteAllBytes(currPath, bytes[i]);
            Debug.Log("Saving to path : " + currPath);
        }
    }

    void OnTextureRender(Texture2D texture)
    {
        Texture2D newTexture = DuplicateTexture(texture);
        allTextures.Add(newTexture);
    }

    /// <summary>
    /// Makes a CPU-readable copy, which EncodeToPNG needs. The source is blitted into a temporary
    /// ARGB32 render texture and read back with ReadPixels while that texture is the active target.
    /// Then the previous target is restored and the temporary texture released.
    /// </summary>
    Texture2D DuplicateTexture(Texture2D source)
    {
        RenderTexture renderTex = RenderTexture.GetTemporary(
            source.width,
            source.height,
            0,
            RenderTextureFormat.ARGB32,
            RenderTextureReadWrite.Linear);
        
        Graphics.Blit(source, renderTex);
        RenderTexture previous = RenderTexture.active;
        
        RenderTexture.active = renderTex;
        
        Texture2D readableTexture = new Texture2D(source.width, source.height);
        readableTexture.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
        readableTexture.Apply();
        
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(renderTex);
        return readableTexture;
    }
}
