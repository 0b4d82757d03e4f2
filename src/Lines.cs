using UnityEngine;

public class Lines : MonoBehaviour
{
    private static Material lineMaterial;
    private Vector3[] points;
	
	int numberOfPoints = 400;
	
	float rotateSpeed = 10.0f;
	float amount = 0.02f;
	float extent = 15f;
	
	float sineNumber = 0.025f;
	float sineAddSpeed = 0.05f;
	
	float moveAmount = 0.02f; // move lines a little
	
    void Start()
    {
		// Place this object behind the origin along the z axis
		transform.position = Vector3.forward * -20.0f;

		// Sized once here; OnPostRender reads numberOfPoints - 1 pairs, so the array must never be
		// shorter than numberOfPoints.
		points = new Vector3[numberOfPoints];

		float sin = 0.0f;

		for (int i = 0; i < numberOfPoints; i++) {
			// x spreads evenly from -15 toward 15, and i never reaches numberOfPoints, so the last
			// point sits just short of extent; y starts as a sine stepping 0.025 radians per
			// point.
			points[i] = new Vector3(Mathf.Lerp(-extent, extent, Mathf.InverseLerp(0.0f, numberOfPoints, i)), Mathf.Sin(sin), 0f);

			sin += sineNumber;
		}
		
		CreateLineMaterial();
    }
	
	void Update () {
		transform.Rotate(Vector3.forward * Time.deltaTime * rotateSpeed);
		
		transform.Translate(Vector3.forward * Mathf.Sin(Time.time * 2.0f) * moveAmount);
		
		for (int i = 0; i < numberOfPoints; i++) {

			// Offsets accumulate every frame, so the wave drifts rather than returning to its
			// start shape.
			points[i].y += Mathf.Sin(Time.time + (sineNumber * i)) * amount;

			points[i].z += Mathf.Cos(Time.time + (sineNumber * i)) * amount;
		}
		
		// Holding the vertical axis at 1 raises sineNumber by 0.05 per second, changing the wave
		// density.
		sineNumber += (Input.GetAxis("Vertical") * sineAddSpeed) * Time.deltaTime;
		
		
		if (Input.GetKeyDown("r")) {
			Application.LoadLevel(0);
		}
	}

    void CreateLineMaterial()
    {
		// Unity has a built-in shader that is useful for drawing
		// simple colored things. In this case, we just want to use
		// an alpha blend mode.
		lineMaterial = new Material("Shader \"Lines/Colored Blended\" {" +
			"SubShader { Pass {   BindChannels { Bind \"Color\",color }" +
			"   Blend SrcAlpha OneMinusSrcAlpha   ZWrite Off Cull Off Fog { Mode Off }} } }");
		// HideAndDontSave keeps the generated material and shader out of the scene and hierarchy.
		lineMaterial.hideFlags = HideFlags.HideAndDontSave;
		lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
    }

    // Will be called after all regular rendering is done
    public void OnPostRender()
    {
		// Needs Start to have built the material first, and runs only when this object holds a
		// Camera.
		lineMaterial.SetPass(0);

		GL.Begin(GL.LINES);

		GL.Color (Color.yellow);

		// GL.LINES takes vertex pairs, so each neighbour pair is sent as one segment and shared
		// points are emitted twice.
		for (int i = 0; i < numberOfPoints - 1; i++) {
			GL.Vertex3(points[i].x, points[i].y, points[i].z);
			GL.Vertex3(points[i + 1].x, points[i + 1].y, points[i + 1].z);
		}
		
		GL.End();
	}
}
