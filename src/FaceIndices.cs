/// <summary>
/// Three public integer indices named for vertex, UV and normal, with no range checks.
/// </summary>
public struct FaceIndices
{
    public int VertexIndex;
    public int UvIndex;
    public int NormalIndex;
}
