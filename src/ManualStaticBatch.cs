/*
 * Collects its direct children on Start, and merges geometry at runtime on key presses: B hands
 * this hierarchy to Unity's static batching, K merges every child mesh into one.
 */
using UnityEngine;

public class ManualStaticBatch : MonoBehaviour
{
    public GameObject[] cs;

    // Use this for initialization
    void Start()
    {
        cs = new GameObject[this.transform.childCount];

        for (int i = 0; i < this.transform.childCount; i++)
        {
            cs[i] = this.transform.GetChild(i).gameObject;
        }


    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            print("Call StaticBatching ");
            StaticBatchingUtility.Combine(this.gameObject);
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            print("Mesh combine");
            // This includes this object's own MeshFilter, so its current mesh is merged too, and
            // the result replaces it.
            MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
            CombineInstance[] combine = new CombineInstance[meshFilters.Length];
            for (int i = 0; i < meshFilters.Length; i++)
            {
                combine[i].mesh = meshFilters[i].sharedMesh;
                // Baking in each world matrix keeps the pieces where they stood in the world.
                combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
            }
            Mesh mesh = new Mesh();
            mesh.CombineMeshes(combine);
            GetComponent<MeshFilter>().sharedMesh = mesh;
        }
        if (Input.GetKeyDown(KeyCode.M))
        {



        }
    }
}
