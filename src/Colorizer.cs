using UnityEngine;

//this script allows to change color of conatined effect. This works both in Editor and Runtime

[ExecuteInEditMode]
public class Colorizer : MonoBehaviour
{
    public Color              TintColor;          //color of the effect
    private Color             oldColor;           //for redrawing in editor mode (old color)
    public bool               UseInstanceWhenNotEditorMode = true; //to create unique materials
	// Use this for initialization
	void Start () {

	}

    //this method will be called to justify colors
    void Update()
    {
        // Recolours only when TintColor differs from last frame's value, so materials aren't
        // rewritten every frame.
        if (oldColor != TintColor)
        {
            ChangeColor(this.gameObject, TintColor);
        }
        oldColor = TintColor;
    }

    void ChangeColor(GameObject effect, Color color)
    {
        //get all renderers
        Renderer[] renders = effect.GetComponentsInChildren<Renderer>();

        //change color of all renderers
        foreach (Renderer render in renders)
        {
            Material mat = render.sharedMaterial;
            if (UseInstanceWhenNotEditorMode && Application.isPlaying)
            {
                // Reading material gives this renderer its own copy, leaving the shared material
                // asset unchanged; in the editor the shared material is tinted, so no copies leak.
                mat = render.material;
            }
            if (mat == null || !mat.HasProperty("_TintColor"))
            {
                continue;
            }

            // Keeps each material's existing alpha, so only the hue changes and transparency
            // stays.
            color.a = mat.GetColor("_TintColor").a;
            mat.SetColor("_TintColor", color);
        }

        //change color of lights
        Light light = effect.GetComponentInChildren<Light>();
        // Only the first Light found under the effect is recoloured.
        if (light != null)
        {
            light.color = color;
        }
    }
}
