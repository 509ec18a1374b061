/*
 * Spins a globe around its up axis every frame. On request it spawns a success or failure particle
 * effect at a random vertex of the shell mesh, facing outward from the globe's centre. Spawned
 * effects are tracked and destroyed by ClearParticles or when the component is disabled. Start
 * must run before PlaceMarker, because it builds the vertex and effect lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobeBehaviour : MonoBehaviour 
{
    [SerializeField] GameObject GlobeShell;
    [SerializeField] float RotationSpeed = 10;
    [SerializeField] GameObject ParticleFXPrefab;
    [SerializeField] GameObject ParticleFXFailPrefab;

    List<GameObject> ActiveParticles;
    Vector3[] GlobeVertices;

	// Use this as initialization
	void Start () 
    {
        ActiveParticles = new List<GameObject>();
        GlobeVertices = GlobeShell.GetComponent<MeshFilter>().mesh.vertices;
	}

    public void PlaceMarker(bool success)
    {
        Vector3 Position = GlobeVertices[Random.Range(0, GlobeVertices.Length)];
        // Only the shell's X scale is applied, to all three axes.
        Position = (Position * GlobeShell.transform.localScale.x);

        GameObject Particles = Instantiate(success ? ParticleFXPrefab : ParticleFXFailPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

        Particles.gameObject.layer = LayerMask.NameToLayer("UI");
        Particles.transform.SetParent(gameObject.transform, false);
        Particles.transform.localPosition = Position;
        // Points from the globe's centre to the marker's world position, so the effect faces
        // outward.
        Particles.transform.forward = (Particles.transform.position - gameObject.transform.position).normalized;

        ActiveParticles.Add(Particles.gameObject);
    }

    public void ClearParticles()
    {
        // The list is null until Start runs, for example when the object is disabled first.
        if(ActiveParticles == null) { return; }
        foreach (GameObject particle in ActiveParticles)
        {
            Destroy(particle);
        }
        ActiveParticles.Clear();
    }
    // Update is called once per frame
    public void Update()
    {
        // Scaled by frame time, so RotationSpeed 10 turns 10 degrees per second.
        transform.Rotate(Vector3.up * Time.deltaTime * RotationSpeed);
    }

    void OnDisable()
    {
        ClearParticles();
    }
}
