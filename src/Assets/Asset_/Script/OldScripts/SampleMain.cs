using UnityEngine;

public class SampleMain : MonoBehaviour
{
    Material tmat;

    public GameObject tObj;
    public Material wipeMat;

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("121ff21");
        // Renderer.material returns this renderer's own material instance, created on first
        // access.
        tmat = tObj.GetComponent<MeshRenderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void onClick() {
        Debug.Log("click on");
        
    }

    public void onClick2()
    {
        Debug.Log("click off");
        // Clears material slot 1 of the CanvasRenderer.
        tObj.GetComponent<CanvasRenderer>().SetMaterial(null, 1);
    }
}
