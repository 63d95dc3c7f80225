/*
 * Scrolls the grid texture vertically every frame by elapsed time times the static currentSpeed;
 * because the shared material is used, every renderer sharing it scrolls too.
 */
using UnityEngine;

public class GARNOVO0908_Grid : MonoBehaviour
{
    private Material mat_grid;
    private int mainTexId;

    [HideInInspector]
    public static float currentSpeed;

    private Vector2 vec2_texOffset = new Vector2(0f,0f);

    private void Start()
    {
        mat_grid = GetComponent<MeshRenderer>().sharedMaterial;
        mainTexId = Shader.PropertyToID ("_MainTex");
    }

    private void Update()
    {
        vec2_texOffset.y = Time.time * currentSpeed;
        mat_grid.SetTextureOffset (mainTexId, vec2_texOffset);
    }
}
