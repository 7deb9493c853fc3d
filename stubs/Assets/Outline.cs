// Stand-in for the Quick Outline asset (global Outline component): a renderer effect, so only its
// settings are kept.
using UnityEngine;

public class Outline : MonoBehaviour
{
    public enum Mode
    {
        OutlineAll,
        OutlineVisible,
        OutlineHidden,
        OutlineAndSilhouette,
        SilhouetteOnly
    }

    [SerializeField] private Mode outlineMode;
    [SerializeField] private Color outlineColor = new Color(1f, 1f, 1f, 1f);
    [SerializeField] private float outlineWidth = 2f;

    public Mode OutlineMode { get => outlineMode; set => outlineMode = value; }
    public Color OutlineColor { get => outlineColor; set => outlineColor = value; }
    public float OutlineWidth { get => outlineWidth; set => outlineWidth = value; }
}
