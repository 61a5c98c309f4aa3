/*
 * Draws a circular fill gauge as a fan mesh. Start makes sure this object and Background each have
 * a MeshFilter with its own mesh, fills the background disc and clears the foreground. SetValue
 * then rebuilds the foreground fan for a fraction between 0 and 1, and Show and Hide switch both
 * renderers together. Because of ExecuteInEditMode, Start also builds the meshes in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class RoundSegmentBarController : MonoBehaviour
{
    public GameObject Background;
    private MeshFilter _meshFilter;
    private MeshFilter _meshFilterBg;
    public float Radius = 1.0f;

    void Start ()
	{			
		if((_meshFilter = gameObject.GetComponent<MeshFilter>()) == null)
        {
            _meshFilter = gameObject.AddComponent<MeshFilter>();
        }
		
		if((_meshFilterBg = Background.GetComponent<MeshFilter>()) == null)
        {
            _meshFilterBg = Background.AddComponent<MeshFilter>();
        }
	
		if(_meshFilter.sharedMesh == null)
		{			
		    _meshFilter.sharedMesh = new Mesh();
		}

		// The background needs a mesh of its own: if both filters held the same mesh, drawing one
		// would wipe the other.
		if(_meshFilterBg.sharedMesh == null || _meshFilterBg.sharedMesh == _meshFilter.sharedMesh)
		{
		    _meshFilterBg.sharedMesh = new Mesh();
		}

		// The background gets a full disc with UV row 0.8; value 0 clears the foreground.
		DrawMesh(1f, _meshFilterBg.sharedMesh, 0.8f);
		DrawMesh(0f, _meshFilter.sharedMesh, 0.2f);
	}

	public void SetValue(float value)
    {		
        DrawMesh(value, _meshFilter.sharedMesh);
    }
	
	/// <summary>
	/// value is the filled fraction of the circle: 0 or below leaves the mesh empty, and 1 or above
	/// draws a full disc. Every vertex gets the same UV, so the texture colour is picked by value
	/// along x and by uvY along y.
	/// </summary>
	private void DrawMesh(float value, Mesh mesh, float uvY = 0.2f)
    {
        mesh.Clear();
		
        if (value <= 0)
        {
			return;
		}
       
		if (value >= 1)
        {
				value = 1f;
		}
		//point,           uv
		List<Vector3> points = new List<Vector3>();
		List<int> indexes = new List<int>();
		List<Vector2> newUV = new List<Vector2>();

        const float segment = Mathf.PI / 10.0f;//18 degree
		float totalAngle = 2.0f * Mathf.PI * value;

		// Example: value 0.33 gives totalAngle 0.66π, which is 6 whole 18° segments plus a rest of
		// 0.06π (10.8°) drawn as a final thinner slice.
		int segmentCount = (int)Mathf.Floor(totalAngle / segment);
		float restSegment = totalAngle - segmentCount * segment;
		
		float currentDegree = 0;
		// Maps value 0..1 onto 0.025..0.975 along x.
		Vector2 uv = new Vector2(value * 0.95f + 0.025f, uvY);
		points.Add(new Vector3(0, 0, 0));
		// Vertex 0 is the centre and vertex 1 starts the arc. The π/2 offset puts angle 0 at the
		// top, and larger angles move counter-clockwise.
		points.Add(FromPolar(Radius, 0, Mathf.PI/2));
		newUV.Add(uv);
		newUV.Add(uv);
		
        for (int i = 0; i < segmentCount; i++)
        {
			currentDegree = segment * (i + 1);
			points.Add(FromPolar(Radius, currentDegree, Mathf.PI/2));
			// Each triangle joins the previous rim vertex, the centre and the new rim vertex.
			indexes.Add(points.Count - 2);
			indexes.Add(0);
			indexes.Add(points.Count - 1);
			newUV.Add(uv);
		}

		// The partial slice makes the fan end exactly at totalAngle rather than at the last whole
		// segment.
		if (restSegment > 0)
        {
			currentDegree += restSegment;
			points.Add(FromPolar(Radius, currentDegree, Mathf.PI/2));
			indexes.Add(points.Count - 2);
			indexes.Add(0);
			indexes.Add(points.Count - 1);
			newUV.Add(uv);
		}
		
		
		mesh.vertices = points.ToArray();
		mesh.triangles = indexes.ToArray();
		mesh.uv = newUV.ToArray();
		
		mesh.RecalculateNormals();
	}

	private Vector3 FromPolar(float r, float a, float offset = Mathf.PI/2)
    {
		return new Vector3(r * Mathf.Cos(a + offset), r * Mathf.Sin(a + offset)); 
	}

	private void Update ()
    {
	}

	public void Show ()
	{
		_meshFilter.gameObject.GetComponent<MeshRenderer> ().enabled = true;
		_meshFilterBg.gameObject.GetComponent<MeshRenderer> ().enabled = true;
	}

	public void Hide ()
	{
		_meshFilter.gameObject.GetComponent<MeshRenderer> ().enabled = false;
		_meshFilterBg.gameObject.GetComponent<MeshRenderer> ().enabled = false;
	}
}
