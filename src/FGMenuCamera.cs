using UnityEngine;

/// <summary>
/// Turns the menu camera around the car to a view: one per customize panel, and a default one for
/// the menu.
/// </summary>
public class FGMenuCamera : MonoBehaviour
{
    public Transform target;
    public MenuCameraPosition[] positions;
    public MenuCameraPosition defaultPosition;

    public void MoveMenuCamera(int id)
    {
        MoveTo(positions[id]);
    }

    public void MoveMenuCameraDefault()
    {
        MoveTo(defaultPosition);
    }

    void MoveTo(MenuCameraPosition view)
    {
        // rotation.x tilts the view down onto the car, rotation.y turns it around the car.
        transform.position = target.position + Quaternion.Euler(view.rotation.x, view.rotation.y, 0f) * new Vector3(0f, 0f, -view.distance);
        transform.LookAt(target);
    }
}
