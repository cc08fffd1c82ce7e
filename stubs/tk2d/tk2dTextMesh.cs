// Stand-in for 2D Toolkit's tk2dTextMesh: keeps its text, colours and scale.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour, tk2dRuntime.ISpriteCollectionForceBuild
{
    public bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection) => false;
    public void ForceBuild() { }
    string _text = "";
    Color _color = Color.white;
    Color _color2 = Color.white;
    bool _useGradient;
    Vector3 _scale = Vector3.one;

    public string text { get => _text; set => _text = value; }
    public Color color { get => _color; set => _color = value; }
    public Color color2 { get => _color2; set => _color2 = value; }
    public bool useGradient { get => _useGradient; set => _useGradient = value; }
    public Vector3 scale { get => _scale; set => _scale = value; }

    // Builds the mesh from the values set; with no mesh here, the values already show as set.
    public void Commit() { }
}
