/*
 * Blends a color between m_colorStart and m_colorEnd and applies it to cached materials, lights
 * and lens flares. Awake can shift the starting time by a random phase. With m_randomizeColorValue
 * set, Awake also starts a loop that picks a new random blend every m_duration seconds.
 * CacheComponents gathers the targets once, and Update writes the color each frame unless this
 * object's renderer is invisible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Graphics/TintColorFade")]
public class TintColorFade : JALTAVELMonoBehaviour
{
    /// <summary>
    /// Sets the random phase added to the start time: none, up to one second, or up to two seconds.
    /// </summary>
    public enum RandomScaleType
    {
        None,
        OnePhase,
        TwoPhase,
    }

    public bool m_affectMeshChildren = false;
    public bool m_affectLightChildren = false;
    public bool m_affectLensFlareChildren = false;
    public bool m_randomizeColorValue = false;
    public RandomScaleType m_randomization = RandomScaleType.None;

    public string[] m_uniformParameters = { "_TintColor", "_Color" };

    public Color m_colorStart = Color.red;
    public Color m_colorEnd = Color.green;
    public float m_duration = 1;

    protected float m_time = 0;
    protected float m_randomLerp = 0;
    protected List<Material> m_materials = null;
    protected List<Light> m_lights = null;
    protected List<LensFlare> m_lensFlares = null;

    protected void Awake()
    {
        float multiplier = 0.0f;
        if (m_randomization == RandomScaleType.OnePhase)
            multiplier = 1.0f;
        else if (m_randomization == RandomScaleType.TwoPhase)
            multiplier = 2.0f;

        // With TwoPhase, m_time starts anywhere from 0 to 2 seconds, which shifts where the
        // ping-pong begins.
        m_time += UnityEngine.Random.value * multiplier;
        if (m_randomizeColorValue)
            SetRandomLerp();

        CacheComponents();
    }

    protected void CacheComponents()
    {
        // Created up front, so the material list is never null after Awake; the light and flare
        // lists stay null when nothing is found.
        m_materials = new List<Material>();

        // Cache Materials
        if (m_affectMeshChildren)
        {
            // GetComponentsInChildren also returns this object's own renderer. Renderer.materials
            // returns per-renderer material copies, so edits do not reach shared assets.
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (Renderer ren in renderers)
            {
                foreach (Material mat in ren.materials)
                {
                    m_materials.Add(mat);
                }
            }
        }
        else if (renderer != null)
        {
            foreach (Material mat in renderer.materials)
            {
                if (m_materials == null)
                    m_materials = new List<Material>();
                m_materials.Add(mat);
            }
        }

        // Cache Lights
        if (m_affectLightChildren)
        {
            Light[] lights = GetComponentsInChildren<Light>();
            foreach (Light l in lights)
            {
                if (m_lights == null)
                    m_lights = new List<Light>();
                m_lights.Add(l);
            }
        }
        else
        {
            Light light = GetComponent<Light>();
            if (light != null)
            {
                if (m_lights == null)
                    m_lights = new List<Light>();
                m_lights.Add(light);
            }
        }

        // Cache Lens Flares
        if (m_affectLensFlareChildren)
        {
            LensFlare[] lensFlares = GetComponentsInChildren<LensFlare>();
            foreach (LensFlare l in lensFlares)
            {
                if (m_lensFlares == null)
                    m_lensFlares = new List<LensFlare>();
                m_lensFlares.Add(l);
            }
        }
        else
        {
            LensFlare lensFlare = GetComponent<LensFlare>();
            if (lensFlare != null)
            {
                if (m_lensFlares == null)
                    m_lensFlares = new List<LensFlare>();
                m_lensFlares.Add(lensFlare);
            }
        }
    }

    protected void Update()
    {
        // Time advances even while the object is hidden, so the blend keeps its phase.
        m_time += Time.deltaTime;

        Renderer renderer = this.renderer;
        if (renderer != null)
        {
            // An invisible renderer skips every write, including those to lights and flares. An
            // object with no renderer updates every frame.
            if (!renderer.isVisible)
                return;
        }

        float colorValue;
        if (m_randomizeColorValue)
            colorValue = m_randomLerp;
        else
            colorValue = Mathf.PingPong(m_time, m_duration) / m_duration;

        // The blended color goes to every name in m_uniformParameters on every cached material.
        Color col = Color.Lerp(m_colorStart, m_colorEnd, colorValue);
        if (m_materials != null)
        {
            for (int i = 0; i < m_materials.Count; ++i)
            {
                Material mat = m_materials[i];

                for (int j = 0; j < m_uniformParameters.Length; ++j)
                {
                    string param = m_uniformParameters[j];
                    mat.SetColor(param, col);
                }
            }
        }

        if (m_lights != null)
        {
            for (int i = 0; i < m_lights.Count; ++i)
            {
                Light l = m_lights[i];
                l.color = col;
            }
        }

        if (m_lensFlares != null)
        {
            for (int i = 0; i < m_lensFlares.Count; ++i)
            {
                LensFlare lf = m_lensFlares[i];
                lf.color = col;
                lf.brightness = lf.brightness; // set to the same value, as color only gets applied when brightness is altered. Urgh.  http://forum.unity3d.com/threads/127570-Performance-issue-when-changing-LensFlare-color
            }
        }
    }

    protected void SetRandomLerp()
    {
        m_randomLerp = UnityEngine.Random.value;
        // Reschedules itself, so the random blend value is replaced every m_duration seconds.
        Invoke("SetRandomLerp", m_duration);
    }

    internal void Restart()
    {
        // Clears the random phase from Awake along with the elapsed time, so the ping-pong fade
        // restarts at m_colorStart.
        m_time = 0;
    }
}
