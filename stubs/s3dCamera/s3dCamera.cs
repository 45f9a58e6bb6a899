// Stand-in for the s3dCamera script of the stereoskopix 3D camera asset (not the real asset): a
// plain stereo rig. On Awake it creates the child cameras leftCam, rightCam and guiCam under the
// object (so GetComponentsInChildren<Camera>() yields the object's own camera, then these three),
// and each frame it places the eye cameras half the interaxial distance (mm) to either side and,
// for side-by-side output, gives each eye half of the screen.
using UnityEngine;

public class s3dCamera : MonoBehaviour
{
    public bool usePhoneMask = true;
    /// <summary>Eye distance in millimetres.</summary>
    public float interaxial = 65f;
    /// <summary>Distance of the zero-parallax plane.</summary>
    public float zeroPrlxDist = 3f;
    /// <summary>Horizontal image transform (shift).</summary>
    public float H_I_T = 0f;
    public bool sideBySideSqueezed = false;

    public GameObject leftCam;
    public GameObject rightCam;
    public GameObject guiCam;

    private void Awake()
    {
        leftCam = MakeChild("leftCam");
        rightCam = MakeChild("rightCam");
        guiCam = MakeChild("guiCam");
        guiCam.GetComponent<Camera>().orthographic = true;
        PlaceEyes();
    }

    private GameObject MakeChild(string childName)
    {
        var child = new GameObject(childName);
        child.transform.parent = transform;
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;
        child.AddComponent<Camera>();
        return child;
    }

    private void Update() => PlaceEyes();

    private void PlaceEyes()
    {
        if (leftCam == null || rightCam == null) return;
        float half = interaxial / 2000f;
        leftCam.transform.localPosition = new Vector3(-half, 0f, 0f);
        rightCam.transform.localPosition = new Vector3(half, 0f, 0f);
        leftCam.GetComponent<Camera>().rect = new Rect(0f, 0f, 0.5f, 1f);
        rightCam.GetComponent<Camera>().rect = new Rect(0.5f, 0f, 0.5f, 1f);
    }
}
