/*
 * Draws a full-screen quad with a material built from postProcessShader and feeds it the
 * GameManager's fade and brightness each frame. Start creates the material and mesh once and adds
 * a MeshFilter and MeshRenderer to this object. LateUpdate hides the renderer when both values
 * leave nothing to show.
 */
using UnityEngine;

public class PostProcess : JALTAVELMonoBehaviour 
{
	Material m_postProcessMaterial;
	public Material postProcessMaterial
	{
		get { return m_postProcessMaterial;}
	}
	
	public Shader postProcessShader;
	
	Mesh mesh;
    MeshFilter _meshFilter; 
    MeshRenderer _meshRenderer; 
		
	private void CreateMaterials ()
	{
	    if (m_postProcessMaterial == null) 
	    {
            m_postProcessMaterial = new Material(postProcessShader);
            // DontSave keeps the runtime material out of saved scenes.
            m_postProcessMaterial.hideFlags = HideFlags.DontSave;
	    }
	
		if (mesh == null)
		{
            mesh = new Mesh();
            
            float z = 0;
            // The quad is sized in pixels from the screen at creation time, centred on the
            // object's origin, and is not rebuilt when the screen changes.
            float w = Screen.width;
            float h = Screen.height;
            
            mesh.vertices = new Vector3[]
            {
	            new Vector3(-w*0.5f, h*0.5f, z),		// tl
	            new Vector3(w*0.5f, h*0.5f, z),		// tr
	            new Vector3(-w*0.5f, -h*0.5f, z),		// bl
	            new Vector3(w*0.5f, -h*0.5f, z),		// br
	        };    
	        
            mesh.uv = new Vector2[]
            {
                Vector3.zero,
                Vector3.right,
                Vector3.up,
                Vector3.one,
            };

            // Two triangles, tl-tr-bl and tr-br-bl, cover the quad, with UVs running from (0,0) at
            // top-left to (1,1) at bottom-right.
            mesh.triangles = new int[] 
            {
                0,1,2,
                1,3,2,      
            };
            
            _meshFilter = gameObject.AddComponent<MeshFilter>();
            _meshRenderer = gameObject.AddComponent<MeshRenderer>();
            _meshFilter.mesh = mesh;
            _meshRenderer.material = m_postProcessMaterial;
		}
	}
	
	void OnEnable()
	{
	}
	
	// Use this for initialization
	void Start () 
	{
		CreateMaterials();
	}

	// The runtime material and mesh are not saved with the scene, so they go with this component.
	void OnDestroy()
	{
		Destroy(m_postProcessMaterial);
		Destroy(mesh);
	}
	
	// Update is called once per frame
	public void LateUpdate () 
	{
		GameManager gm = GameManager.instance;
		
		if(!gm)
			return;

		float inverseFadeAlpha = 1-gm.fadeAlpha;
		float brightness = gm.brightness;
		
		// The quad is off only when both values are near zero: a fadeAlpha of 1 and a brightness
		// of 0 give 0 and 0, which hides it.
		bool enableMe = inverseFadeAlpha > 0.01f || brightness > 0.01f;
		
		if(enableMe != renderer.enabled)
			renderer.enabled = enableMe;
			
		if(!enableMe)
			return;
			
		m_postProcessMaterial.SetFloat("_FadeAlpha", inverseFadeAlpha);
		m_postProcessMaterial.SetFloat("_Brightness", brightness);
	}
}
