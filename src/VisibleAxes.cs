using UnityEngine;

public class VisibleAxes : MonoBehaviour
{
    public float axisLength = 5f;  // Longueur des axes

    private Material lineMaterial;

    void Start()
    {
        // Crée un matériau avec un shader de base pour dessiner des lignes
        lineMaterial = new Material(Shader.Find("Sprites/Default"));
    }

    void OnDestroy()
    {
        Destroy(lineMaterial);
    }

    void OnRenderObject()
    {
        if (lineMaterial == null) return;

        lineMaterial.SetPass(0);

        // Sauvegarde de la position d'origine du GameObject
        Vector3 origin = transform.position;

        // Calculer les directions des axes pour qu'elles soient alignées sur les vecteurs locaux de l'objet
        Vector3 localX = transform.TransformDirection(Vector3.right) * axisLength; // Axe X local
        Vector3 localY = transform.TransformDirection(Vector3.up) * axisLength;    // Axe Y local
        Vector3 localZ = transform.TransformDirection(Vector3.forward) * axisLength; // Axe Z local

        // Activer GL.Begin pour dessiner
        GL.Begin(GL.LINES);

        // Dessiner l'axe X local (rouge)
        GL.Color(Color.red);
        GL.Vertex(origin);
        GL.Vertex(origin + localX); // Vecteur X local

        // Dessiner l'axe Y local (vert)
        GL.Color(Color.green);
        GL.Vertex(origin);
        GL.Vertex(origin + localY); // Vecteur Y local

        // Dessiner l'axe Z local (bleu)
        GL.Color(Color.blue);
        GL.Vertex(origin);
        GL.Vertex(origin + localZ); // Vecteur Z local

        GL.End();
    }
}
