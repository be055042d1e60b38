/*
 * Turns the object each frame to face the tagged main camera about the vertical axis only, and
 * labels it with xFactor followed by "x".
 */
using UnityEngine;

public class FGDriftX : MonoBehaviour
{
    public Transform camera; public TextMesh textXFactor;
    public int xFactor = 2;
    void Start ()
    {
        camera = GameObject.FindGameObjectWithTag ("MainCamera").transform;
        textXFactor.text = xFactor.ToString() + "x";
    }
    void Update ()
    {
        transform.LookAt(camera);
        transform.localEulerAngles = new Vector3(0f, transform.localRotation.eulerAngles.y, 0f);
    }
}
